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

    // Finished by the engine (Complete) or, for work done elsewhere, when m_Poll first returns true.
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        /// <summary>
        /// This stub has no public progress property, unlike Unity's AsyncOperation, which exposes
        /// one.
        /// </summary>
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

    /// <summary>
    /// This stub has no asset property, unlike Unity's ResourceRequest, which returns the loaded
    /// object.
    /// </summary>
    public class ResourceRequest : AsyncOperation
    {
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object[] m_Assets = new Object[0];

        public Object[] allAssets
        {
            get { return m_Assets; }
        }
    }
}
