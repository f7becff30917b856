// Stand-in for the TouchScript plug-in's TapGesture.
using System;
using System.Collections.Generic;
using TouchScript.Core;
using TouchScript.Pointers;
using UnityEngine;

namespace TouchScript.Gestures
{
    /// <summary>
    /// Recognized when every pointer on it is released within TimeLimit seconds of the first press
    /// and none moved more than DistanceLimit centimetres (at the display's DPI) from where it was
    /// pressed; then Tapped is raised.
    /// </summary>
    public class TapGesture : Gesture
    {
        public event EventHandler<EventArgs> Tapped;

        /// <summary>
        /// Both limits are fixed here, at one second and one centimetre, and nothing can change
        /// them. In TouchScript, TimeLimit and DistanceLimit are settable properties, and a tap can
        /// also require several taps through NumberOfTapsRequired; this stub always counts a single
        /// tap.
        /// </summary>
        private float timeLimit = 1f;
        private float distanceLimit = 1f;
        private float startTime;
        private readonly Dictionary<Pointer, Vector2> pressPositions = new Dictionary<Pointer, Vector2>();

        protected override void pointersPressed(IList<Pointer> pointers)
        {
            if (pressPositions.Count == 0)
            {
                startTime = Time.unscaledTime;
            }
            for (int i = 0; i < pointers.Count; i++)
            {
                pressPositions[pointers[i]] = pointers[i].Position;
            }
        }

        protected override void pointersUpdated(IList<Pointer> pointers)
        {
            float limit = distanceLimit * TouchManagerInstance.Instance.DotsPerCentimeter;
            for (int i = 0; i < pointers.Count; i++)
            {
                Vector2 start;
                if (pressPositions.TryGetValue(pointers[i], out start) && (pointers[i].Position - start).magnitude > limit)
                {
                    setState(GestureState.Failed);
                    return;
                }
            }
        }

        protected override void pointersReleased(IList<Pointer> pointers)
        {
            pointersUpdated(pointers);
            if (State != GestureState.Possible || NumPointers > 0)
            {
                return;
            }
            if (Time.unscaledTime - startTime <= timeLimit)
            {
                setState(GestureState.Recognized);
            }
            else
            {
                setState(GestureState.Failed);
            }
        }

        protected override void onStateChanged(GestureState newState, GestureState previousState)
        {
            if (newState == GestureState.Recognized && Tapped != null)
            {
                Tapped(this, EventArgs.Empty);
            }
        }

        protected override void reset()
        {
            pressPositions.Clear();
        }
    }
}
