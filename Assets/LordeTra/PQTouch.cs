/*
 * Defines the touch data sent with InputManager touch events: an id, a screen position and a
 * phase. Other code reads the phase through phase and can set it only through the write-only
 * Inter_Phase.
 */
using UnityEngine;
using System;

namespace LordeTra
{
    public class PQTouchEventArgs : EventArgs
    {
        public PQTouch touch { get; private set; }

        public PQTouchEventArgs(PQTouch pQTouch)
        {
            touch = pQTouch;
        }
    }


    public struct PQTouch
    {
        public int id;
        public Vector2 position;
        PQTouchState _phase;
        public PQTouchState phase{ get { return _phase;} }

		public PQTouchState Inter_Phase {
			set {
				_phase = value;
			}
		}
    }
}
