// Stand-in for the TouchScript plug-in's Gesture base class (state machine fed by TouchManagerInstance).
using System;
using System.Collections.Generic;
using TouchScript.Pointers;
using UnityEngine;
using UnityEngine.Events;

namespace TouchScript.Gestures
{
    /// <summary>
    /// Carries no data in this stub, so StateChanged handlers learn the new state only from the
    /// gesture itself; TouchScript's version of these arguments holds the new and the previous
    /// state.
    /// </summary>
    public class GestureStateChangeEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A gesture gets the pointers pressed on its object or a child of it. It goes Idle -> Possible
    /// on the first pointer, then Began/Changed/Ended (continuous) or Recognized (discrete), or
    /// Failed/Cancelled, and back to Idle when its last pointer is gone. When one gesture begins or
    /// is recognized, other still-possible gestures that share a pointer with it fail.
    /// </summary>
    public abstract class Gesture : MonoBehaviour
    {
        public enum GestureState
        {
            Idle,
            Possible,
            Began,
            Changed,
            Ended,
            Cancelled,
            Failed,
            Recognized = Ended
        }

        [Serializable]
        public class GestureEvent : UnityEvent<Gesture>
        {
        }

        private static readonly List<Gesture> busyGestures = new List<Gesture>();

        public event EventHandler<GestureStateChangeEventArgs> StateChanged;

        private GestureState state = GestureState.Idle;
        protected readonly List<Pointer> activePointers = new List<Pointer>();

        public GestureState State
        {
            get { return state; }
        }

        public int NumPointers
        {
            get { return activePointers.Count; }
        }

        internal void INTERNAL_PointersPressed(IList<Pointer> pointers)
        {
            activePointers.AddRange(pointers);
            busyGestures.RemoveAll(g => g == null);
            if (!busyGestures.Contains(this))
            {
                busyGestures.Add(this);
            }
            if (state == GestureState.Idle)
            {
                setState(GestureState.Possible);
            }
            if (isLive())
            {
                pointersPressed(pointers);
            }
        }

        internal void INTERNAL_PointersUpdated(IList<Pointer> pointers)
        {
            List<Pointer> mine = own(pointers);
            if (mine.Count > 0 && isLive())
            {
                pointersUpdated(mine);
            }
        }

        internal void INTERNAL_PointersReleased(IList<Pointer> pointers)
        {
            List<Pointer> mine = own(pointers);
            if (mine.Count == 0)
            {
                return;
            }
            for (int i = 0; i < mine.Count; i++)
            {
                activePointers.Remove(mine[i]);
            }
            if (isLive())
            {
                pointersReleased(mine);
            }
            resetIfDone();
        }

        internal void INTERNAL_PointersCancelled(IList<Pointer> pointers)
        {
            List<Pointer> mine = own(pointers);
            if (mine.Count == 0)
            {
                return;
            }
            for (int i = 0; i < mine.Count; i++)
            {
                activePointers.Remove(mine[i]);
            }
            if (isLive())
            {
                setState(state == GestureState.Possible ? GestureState.Failed : GestureState.Cancelled);
            }
            resetIfDone();
        }

        protected virtual void pointersPressed(IList<Pointer> pointers)
        {
        }

        protected virtual void pointersUpdated(IList<Pointer> pointers)
        {
        }

        protected virtual void pointersReleased(IList<Pointer> pointers)
        {
        }

        protected virtual void onStateChanged(GestureState newState, GestureState previousState)
        {
        }

        /// <summary>
        /// Clears the gesture's own data when it goes back to Idle.
        /// </summary>
        protected virtual void reset()
        {
        }

        protected void setState(GestureState newState)
        {
            if (newState == state)
            {
                return;
            }
            GestureState previous = state;
            state = newState;
            if (newState == GestureState.Began || newState == GestureState.Recognized)
            {
                // Every other still-possible gesture that shares a pointer with this one fails,
                // with no exception. TouchScript can let such gestures be recognized together,
                // through friendly gestures or a gesture delegate.
                failOthers();
            }
            onStateChanged(newState, previous);
            if (StateChanged != null)
            {
                StateChanged(this, new GestureStateChangeEventArgs());
            }
        }

        protected virtual void OnDisable()
        {
            activePointers.Clear();
            if (state == GestureState.Began || state == GestureState.Changed)
            {
                setState(GestureState.Cancelled);
            }
            resetIfDone();
        }

        private bool isLive()
        {
            return state == GestureState.Possible || state == GestureState.Began || state == GestureState.Changed;
        }

        private List<Pointer> own(IList<Pointer> pointers)
        {
            List<Pointer> mine = new List<Pointer>();
            for (int i = 0; i < pointers.Count; i++)
            {
                if (activePointers.Contains(pointers[i]))
                {
                    mine.Add(pointers[i]);
                }
            }
            return mine;
        }

        private void resetIfDone()
        {
            if (activePointers.Count > 0)
            {
                return;
            }
            busyGestures.Remove(this);
            if (state != GestureState.Idle)
            {
                setState(GestureState.Idle);
                reset();
            }
        }

        private void failOthers()
        {
            Gesture[] others = busyGestures.ToArray();
            for (int i = 0; i < others.Length; i++)
            {
                Gesture other = others[i];
                if (other == this || other == null || other.state != GestureState.Possible)
                {
                    continue;
                }
                for (int j = 0; j < activePointers.Count; j++)
                {
                    if (other.activePointers.Contains(activePointers[j]))
                    {
                        other.setState(GestureState.Failed);
                        break;
                    }
                }
            }
        }
    }
}
