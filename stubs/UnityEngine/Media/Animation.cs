// Stand-in for UnityEngine's animation types (part of the engine stand-in, see README): states, times, parameters and clip events; nothing is posed.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public AnimationEvent()
        {
            functionName = "";
            stringParameter = "";
        }

        public string functionName { get; set; }
        public float time { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }

        // Calls functionName on every script of the GameObject, with the argument its signature takes.
        internal void Send(GameObject target)
        {
            foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
            {
                for (Type type = script.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    MethodInfo method = null;
                    foreach (MethodInfo candidate in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == functionName && candidate.GetParameters().Length <= 1)
                        {
                            method = candidate;
                        }
                    }
                    if (method != null)
                    {
                        method.Invoke(script, Argument(method));
                        break;
                    }
                }
            }
        }

        private object[] Argument(MethodInfo method)
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 0)
            {
                return new object[0];
            }
            Type type = parameters[0].ParameterType;
            if (type == typeof(AnimationEvent))
            {
                return new object[] { this };
            }
            if (type == typeof(float))
            {
                return new object[] { floatParameter };
            }
            if (type == typeof(int))
            {
                return new object[] { intParameter };
            }
            if (type == typeof(string))
            {
                return new object[] { stringParameter };
            }
            return new object[] { objectReferenceParameter };
        }

        // Fires the clip's events whose time lies in [fromTime, toTime), counting loops for looping clips.
        internal static void Fire(AnimationClip clip, float fromTime, float toTime, GameObject target)
        {
            if (clip == null || toTime <= fromTime)
            {
                return;
            }
            foreach (AnimationEvent e in clip.events)
            {
                if (clip.isLooping && clip.length > 0f)
                {
                    float first = e.time + Mathf.Ceil((fromTime - e.time) / clip.length) * clip.length;
                    for (float t = first; t < toTime; t += clip.length)
                    {
                        e.Send(target);
                    }
                }
                else if (e.time >= fromTime && e.time < toTime)
                {
                    e.Send(target);
                }
            }
        }
    }

    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length;
        [SerializeField] private AnimationEvent[] m_Events = new AnimationEvent[0];

        public AnimationClip()
        {
        }

        public float length { get { return m_Length; } }
        public WrapMode wrapMode { get; set; }
        public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }

        public AnimationEvent[] events
        {
            get { return (AnimationEvent[])m_Events.Clone(); }
            set { m_Events = value == null ? new AnimationEvent[0] : (AnimationEvent[])value.Clone(); }
        }
    }

    // Layer 0 of an Animator Controller as the stand-in's plain asset data gives it (Unity keeps states
    // and transitions in the editor-only AnimatorController). The first state is the default one.
    [Serializable]
    internal sealed class AnimatorStateData
    {
        public string name = "";
        public string motion = "";
        public float speed = 1f;
    }

    // from "" is Any State. mode is If, IfNot, Greater, Less, Equals or NotEqual on parameter;
    // an empty parameter means exit time only. exitTime below 0 means no exit time.
    [Serializable]
    internal sealed class AnimatorTransitionData
    {
        public string from = "";
        public string to = "";
        public string parameter = "";
        public string mode = "If";
        public float threshold;
        public float exitTime = -1f;
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_AnimationClips = new AnimationClip[0];
        [SerializeField] internal AnimatorStateData[] m_States = new AnimatorStateData[0];
        [SerializeField] internal AnimatorTransitionData[] m_Transitions = new AnimatorTransitionData[0];

        // For the asset loader.
        internal RuntimeAnimatorController()
        {
        }

        public AnimationClip[] animationClips { get { return m_AnimationClips; } }

        internal AnimationClip FindClip(string clipName)
        {
            foreach (AnimationClip clip in m_AnimationClips)
            {
                if (clip != null && clip.name == clipName)
                {
                    return clip;
                }
            }
            return null;
        }

        internal AnimatorStateData FindState(string stateName)
        {
            foreach (AnimatorStateData state in m_States)
            {
                if (state.name == stateName || "Base Layer." + state.name == stateName)
                {
                    return state;
                }
            }
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        private string m_Name;
        private float m_NormalizedTime;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            m_Name = name;
            m_NormalizedTime = normalizedTime;
        }

        // Integer part: completed loops; fraction: progress in the current loop.
        public float normalizedTime { get { return m_NormalizedTime; } }

        public bool IsName(string name)
        {
            return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
        }
    }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController m_Controller;
        // Playback state is not copied by Instantiate: a copy starts in the default state.
        [NonSerialized] private string m_State;
        [NonSerialized] private AnimationClip m_Clip;
        [NonSerialized] private float m_StateSpeed = 1f;
        [NonSerialized] private float m_Time;
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();

        public Animator()
        {
            speed = 1f;
        }

        public float speed { get; set; }

        // Assigning a controller starts its default state.
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                m_State = null;
                EnsureState();
            }
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        // Without a normalizedTime, a state already playing keeps its time and another starts at 0.
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (GoTo(stateName, normalizedTime == float.NegativeInfinity))
            {
                if (normalizedTime != float.NegativeInfinity)
                {
                    m_Time = normalizedTime * StateLength();
                }
            }
        }

        public void PlayInFixedTime(string stateName, int layer, float fixedTime)
        {
            if (GoTo(stateName, fixedTime == float.NegativeInfinity))
            {
                if (fixedTime != float.NegativeInfinity)
                {
                    m_Time = fixedTime;
                }
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureState();
            if (m_State == null)
            {
                return new AnimatorStateInfo();
            }
            float length = StateLength();
            return new AnimatorStateInfo(m_State, m_Time / length);
        }

        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public bool GetBool(string name) { bool v; m_Bools.TryGetValue(name, out v); return v; }
        public void SetInteger(string name, int value) { m_Ints[name] = value; }
        public int GetInteger(string name) { int v; m_Ints.TryGetValue(name, out v); return v; }

        // Recording is an editor feature; nothing to stop here.
        public void StopRecording()
        {
        }

        // Advances the animator by deltaTime seconds (scaled by speed), as Unity's manual update does.
        public void Update(float deltaTime)
        {
            Step(deltaTime);
        }

        // Unity evaluates animators between Update and LateUpdate; here at the animator's LateUpdate.
        private void LateUpdate()
        {
            Step(Time.deltaTime);
        }

        // Unity resets the animator when its object is disabled (keepAnimatorControllerStateOnDisable off).
        private void OnDisable()
        {
            m_State = null;
            m_Bools.Clear();
            m_Ints.Clear();
        }

        private void Step(float deltaTime)
        {
            EnsureState();
            if (m_State == null)
            {
                return;
            }
            float from = m_Time;
            m_Time += deltaTime * speed * m_StateSpeed;
            AnimationEvent.Fire(m_Clip, from, m_Time, gameObject);
            Transition();
        }

        private void EnsureState()
        {
            if (m_State == null && m_Controller != null && m_Controller.m_States.Length > 0)
            {
                GoTo(m_Controller.m_States[0].name, false);
            }
        }

        // Goes to the named state of the controller (or, if the controller lists no states, to a state
        // named after the clip). Returns false if the controller does not have it.
        private bool GoTo(string stateName, bool keepIfCurrent)
        {
            AnimatorStateData data = m_Controller != null ? m_Controller.FindState(stateName) : null;
            if (data == null && m_Controller != null && m_Controller.m_States.Length > 0)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return false;
            }
            string name = data != null ? data.name : stateName;
            if (keepIfCurrent && name == m_State)
            {
                return true;
            }
            m_State = name;
            m_Time = 0f;
            m_StateSpeed = data != null ? data.speed : 1f;
            m_Clip = m_Controller != null ? m_Controller.FindClip(data != null ? data.motion : name) : null;
            return true;
        }

        // An empty state lasts one second, as in Unity.
        private float StateLength()
        {
            return m_Clip != null && m_Clip.length > 0f ? m_Clip.length : 1f;
        }

        // Takes the first transition out of the current state (or Any State) whose conditions hold.
        private void Transition()
        {
            if (m_Controller == null)
            {
                return;
            }
            foreach (AnimatorTransitionData t in m_Controller.m_Transitions)
            {
                bool fromHere = t.from == m_State || (string.IsNullOrEmpty(t.from) && t.to != m_State);
                if (!fromHere || (t.exitTime < 0f && string.IsNullOrEmpty(t.parameter)))
                {
                    continue;
                }
                if (t.exitTime >= 0f && m_Time / StateLength() < t.exitTime)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(t.parameter) && !Holds(t))
                {
                    continue;
                }
                GoTo(t.to, false);
                return;
            }
        }

        private bool Holds(AnimatorTransitionData t)
        {
            float value = GetInteger(t.parameter);
            switch (t.mode)
            {
                case "If":
                    return GetBool(t.parameter);
                case "IfNot":
                    return !GetBool(t.parameter);
                case "Greater":
                    return value > t.threshold;
                case "Less":
                    return value < t.threshold;
                case "Equals":
                    return value == t.threshold;
                case "NotEqual":
                    return value != t.threshold;
                default:
                    return false;
            }
        }
    }

    // The legacy Animation component: plays its clip for the clip's length and fires its events.
    public class Animation : Behaviour
    {
        [NonSerialized] private float m_Time;

        public AnimationClip clip { get; set; }
        [field: NonSerialized] public bool isPlaying { get; private set; }

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            m_Time = 0f;
            isPlaying = true;
            return true;
        }

        private void LateUpdate()
        {
            if (!isPlaying || clip == null)
            {
                return;
            }
            float from = m_Time;
            m_Time += Time.deltaTime;
            AnimationEvent.Fire(clip, from, m_Time, gameObject);
            if (!clip.isLooping && m_Time >= clip.length)
            {
                isPlaying = false;
            }
        }
    }
}
