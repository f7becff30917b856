/*
 * Per-GameObject event hub for gestures. Each on* method raises its touch, zoom, rotate, drag,
 * manipulate or flick event and passes the GameObject and the event arguments straight to the
 * subscribed handlers. Each raiser does nothing when no handler is attached. Handlers run
 * synchronously, in subscription order, on the caller's thread.
 */
using UnityEngine;

namespace RALNOLIO.Multitouch{
	public class EventDispatcher : MonoBehaviour
	{
		void Update ()
		{
			TouchManager manager;
			lock (MultiTouch.objTouchManagerDict.SyncRoot)
				manager = MultiTouch.objTouchManagerDict [gameObject] as TouchManager;
			if (manager != null)
				manager.Run (this);
		}

		#region Touch Event Routine
		public delegate void TouchEventHandler (GameObject g, TouchEventArgs e);
		public event TouchEventHandler TouchDown;
		public event TouchEventHandler TouchMove;
		public event TouchEventHandler TouchUp;
		/// <summary>
		/// Unlike the other raisers, this one also logs a line to the Unity console, but only when
		/// a handler is subscribed.
		/// </summary>
		public void onTouchDown (GameObject g, TouchEventArgs e)
		{
			if (TouchDown != null) {
				print ("eventdispatcher touch down");
				TouchDown (g, e);
			}
		}

		public void onTouchMove (GameObject g, TouchEventArgs e)
		{			
			if (TouchMove != null) {
				TouchMove (g, e);
			}
		}

		public void onTouchUp (GameObject g, TouchEventArgs e)
		{
			if (TouchUp != null) {
				TouchUp (g, e);
			}
		}
		#endregion

		#region Zoom Event Routine
		public delegate void ZoomEventHandler (GameObject g, ZoomEventArgs e);
		public event ZoomEventHandler Zoom;
		/// <summary>
		/// Zoom, rotate, drag, manipulate and flick follow the same pattern. The null check stops
		/// an event with no subscribers from throwing NullReferenceException.
		/// </summary>
		public void onZoom (GameObject g, ZoomEventArgs e)
		{
			if (Zoom != null) {
				Zoom (g, e);
			}
		}
		#endregion

		#region RotateEvent Routine
		public delegate void RotateEventHandler (GameObject g, RotateEventArgs e);
		public event RotateEventHandler Rotate;
		public void onRotate (GameObject g, RotateEventArgs e)
		{
			if (Rotate != null) {
				Rotate (g, e);
			}
		}
		#endregion

		#region Drag Envet Routine
		public delegate void DragEventHandler (GameObject g, DragEventArgs e);
		public event DragEventHandler Drag;
		public void onDrag (GameObject g, DragEventArgs e)
		{
			if (Drag != null) {
				Drag (g, e);
			}
		}
		#endregion

		#region Manipulate Event Routine
		public delegate void ManipulateHandler (GameObject g, ManipulateEventArgs e);
		public event ManipulateHandler Manipulate;
		public void onManipulate (GameObject g, ManipulateEventArgs e)
		{
			if (Manipulate != null) {
				Manipulate (g, e);
			}
		}
		#endregion

		#region Flick Event Routine
		public delegate void FlickHandler (GameObject g, FlickEventArgs e);
		public event FlickHandler Flick;
		public void onFlick (GameObject g, FlickEventArgs e)
		{
			if (Flick != null) {
				Flick (g, e);
			}
		}
		#endregion
	}
}
