// Stand-in for UnityEngine's coroutine and asynchronous-operation types (part of the engine stand-in, see README).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Object
        }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly List<IEnumerator> m_Stack = new List<IEnumerator>();   // nested enumerators, innermost last
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal object m_WaitObject;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time)
        {
            waitTime = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < waitTime; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    // Finished by the engine (Complete) or, for work done elsewhere, when m_Poll first returns true.
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        internal Func<bool> m_Poll;

        public AsyncOperation()
        {
            allowSceneActivation = true;
        }

        public bool isDone
        {
            get
            {
                if (!m_IsDone && m_Poll != null && m_Poll())
                {
                    Complete();
                }
                return m_IsDone;
            }
        }

        public float progress
        {
            get { return isDone ? 1f : m_Progress; }
        }

        public bool allowSceneActivation { get; set; }

        internal void Complete()
        {
            m_IsDone = true;
            m_Progress = 1f;
        }

        // Completes at the end of the current frame.
        internal void CompleteAtEndOfFrame()
        {
            Engine.AddPending(() =>
            {
                Complete();
                return true;
            });
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset
        {
            get { return m_Asset; }
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object[] m_Assets = new Object[0];

        public Object asset
        {
            get { return m_Assets.Length > 0 ? m_Assets[0] : null; }
        }

        public Object[] allAssets
        {
            get { return m_Assets; }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;

        public AssetBundle assetBundle
        {
            get { return m_Bundle; }
        }
    }
}
