// Stand-in for the DOTween plug-in (DG.Tweening): the tweens, settings and shortcuts the project calls.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear
    }

    /// <summary>
    /// A running tween. It reads its start value on its first update (the frame after it is made),
    /// then each update moves the value toward the end by the eased share of the elapsed time,
    /// calls OnUpdate, and at the end calls OnComplete and is dropped. A tween whose target object
    /// has been destroyed is dropped silently.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.Unset;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal bool started;
        internal bool killed;

        internal abstract void Begin();

        internal abstract void Apply(float t);

        /// <summary>
        /// Returns true when the tween is finished.
        /// </summary>
        internal bool Step(float deltaTime)
        {
            if (killed)
            {
                return true;
            }
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            if (unityTarget == null && target is UnityEngine.Object)
            {
                return true;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed += deltaTime;
            bool done = elapsed >= duration;
            float t = done ? 1f : elapsed / duration;
            Apply(done ? 1f : Evaluate(ease, t));
            if (onUpdate != null)
            {
                onUpdate();
            }
            if (done && !killed && onComplete != null)
            {
                onComplete();
            }
            return done;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                default:
                    // Ease.Unset means DOTween's default ease, OutQuad.
                    return -t * (t - 2f);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>
    /// A tweener that moves a value read by a getter toward an end value through a setter.
    /// </summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly System.Func<T> getter;
        private readonly System.Action<T> setter;
        private readonly System.Func<T, T, float, T> lerp;
        private readonly T endValue;
        private T startValue;

        public ValueTweener(object target, System.Func<T> getter, System.Action<T> setter, System.Func<T, T, float, T> lerp, T endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.endValue = endValue;
            this.duration = duration;
        }

        internal override void Begin()
        {
            startValue = getter();
        }

        internal override void Apply(float t)
        {
            setter(lerp(startValue, endValue, t));
        }
    }

    public static class DOTween
    {
        /// <summary>
        /// Stops every tween whose target (or id) is targetOrId, without its OnComplete unless
        /// complete is true (then it jumps to its end first). Returns how many were stopped.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            return TweenManager.Kill(targetOrId, complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Tweens the local scale to endValue on all three axes.
        /// </summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            ValueTweener<Vector3> tween = new ValueTweener<Vector3>(target,
                () => target.localScale,
                v => target.localScale = v,
                (a, b, t) => a + (b - a) * t,
                new Vector3(endValue, endValue, endValue), duration);
            TweenManager.Add(tween);
            return tween;
        }
    }

    public static class DOTweenModuleUI
    {
        /// <summary>
        /// Tweens anchoredPosition.y; x is left as it is each update.
        /// </summary>
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            ValueTweener<float> tween = new ValueTweener<float>(target,
                () => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y),
                (a, b, t) =>
                {
                    float v = a + (b - a) * t;
                    return snapping ? Mathf.Round(v) : v;
                },
                endValue, duration);
            TweenManager.Add(tween);
            return tween;
        }
    }

    /// <summary>
    /// Keeps the live tweens and steps them from a hidden "[DOTween]" object's Update with
    /// Time.deltaTime.
    /// </summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DG.Tweening.Core.DOTweenComponent component;

        internal static void Add(Tween tween)
        {
            if (component == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                component = go.AddComponent<DG.Tweening.Core.DOTweenComponent>();
            }
            tweens.Add(tween);
        }

        internal static void Update(float deltaTime)
        {
            Tween[] running = tweens.ToArray();
            for (int i = 0; i < running.Length; i++)
            {
                if (running[i].Step(deltaTime))
                {
                    running[i].killed = true;
                    tweens.Remove(running[i]);
                }
            }
        }

        internal static int Kill(object targetOrId, bool complete)
        {
            int count = 0;
            Tween[] running = tweens.ToArray();
            for (int i = 0; i < running.Length; i++)
            {
                Tween tween = running[i];
                if (!Equals(tween.target, targetOrId))
                {
                    continue;
                }
                if (complete && !tween.killed)
                {
                    if (!tween.started)
                    {
                        tween.started = true;
                        tween.Begin();
                    }
                    tween.Apply(1f);
                    if (tween.onComplete != null)
                    {
                        tween.onComplete();
                    }
                }
                tween.killed = true;
                tweens.Remove(tween);
                count++;
            }
            return count;
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>
    /// The hidden object that drives all tweens each frame.
    /// </summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DG.Tweening.TweenManager.Update(Time.deltaTime);
        }
    }
}
