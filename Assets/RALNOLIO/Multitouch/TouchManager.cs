/*
 * Tracks the touch IDs captured by one GameObject and, each frame, turns their blob positions into
 * translation, rotation and scale velocities. Adding or removing an ID raises a changed flag, and
 * Calculate reads positions by ID from the shared Blob.blobs table. With one touch, only
 * translation is derived, from the centre's movement between frames. With several touches, each
 * one is paired with the group centre and the per-touch results are averaged.
 * UpdateCaptureTouchInfo copies a touch event into its blob and keeps the previous position as
 * LastX and LastY.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using RALNOLIO.Multitouch.Client;

namespace RALNOLIO.Multitouch
{    
    public class TouchManager
    {
		/// <summary>
		/// A frame-to-frame turn larger than this is ignored instead of being counted as rotation.
		/// </summary>
		const double ANGLE_THRESHOLD = Math.PI / 6.0;//30 degree
		const double MIN_SCALE_THRESHOLD = -0.5;
		const double MAX_SCALE_THRESHOLD = 1.0;

		public TouchManager ()
		{
			TouchIDs = new Collection<int>();
		}
        public Collection<int> TouchIDs { get; private set; }

        /// <summary>
        /// Does not check for duplicates, so adding an ID twice lists it twice.
        /// </summary>
        internal void AddTouchPoint(int id)
        {
        	TouchIDs.Add(id);
			_isTouchPointsChanged = true;
        }
        internal void RemoveTouchPoint(int id)
        {
			if (TouchIDs.Contains(id)) {
				TouchIDs.Remove(id);
				_isTouchPointsChanged = true;
			}
        }
        internal bool Contains(int id)
        {            
			return TouchIDs.Contains(id);
        }

        public GameObject Obj{ get; internal set; }
		#region touchpoints manipulate info

		/// <summary>
		/// Set whenever the ID list changes. While it is set, the single-touch path leaves the
		/// translation velocity as it was instead of measuring against an old centre.
		/// </summary>
		bool _isTouchPointsChanged;
		public bool isTouchPointsChanged {
			get { return _isTouchPointsChanged; }
		}
		#endregion
		#region dual-touchpoints

		Point lastCenter = new Point (0, 0);
		Point Center;
		Vector _translateVelocity = new Vector ();
		double _angleVelocity;
		double _scaleVelocity;
		public void Calculate ()
		{
			if (TouchIDs.Count > 0) {
				if (TouchIDs.Count == 1) {
					Center = new Point (Blob.blobs [TouchIDs [0]].X, Blob.blobs [TouchIDs [0]].Y);				
					if (!isTouchPointsChanged) {
						_translateVelocity.X = Center.X - lastCenter.X;
						_translateVelocity.Y = Center.Y - lastCenter.Y;
					}

				} else {
					// Example: touches at (0,0) and (10,20) give a centre of (5,10).
					double x = 0, y = 0;
					for (int i = 0; i < TouchIDs.Count; ++i) {
						x += Blob.blobs [TouchIDs [i]].X;
						y += Blob.blobs [TouchIDs [i]].Y;
					}
					x /= TouchIDs.Count;
					y /= TouchIDs.Count;
					Center = new Point (x, y);
					if (isTouchPointsChanged) {
						lastCenter = Center;
						_isTouchPointsChanged = false;
						return;
					}
					
					Vector sumTranslate = new Vector ();
					double sumAngle = 0;
					double sumScale = 0;
					for (int i = 0; i < TouchIDs.Count; ++i) {
						// Each call overwrites the shared velocity fields, so they are summed here
						// touch by touch and divided by the count afterwards.
						CalculateDualManipulation (Center, lastCenter,
						                          new Point (Blob.blobs [TouchIDs [i]].X, Blob.blobs [TouchIDs [i]].Y),
						                          new Point (Blob.blobs [TouchIDs [i]].LastX, Blob.blobs [TouchIDs [i]].LastY));
						sumTranslate.X += _translateVelocity.X;
						sumTranslate.Y += _translateVelocity.Y;
						sumAngle += _angleVelocity;
						sumScale += _scaleVelocity;
					}					
					_translateVelocity.X = sumTranslate.X / TouchIDs.Count;
					_translateVelocity.Y = sumTranslate.Y / TouchIDs.Count;
					_angleVelocity = sumAngle / TouchIDs.Count;
					_scaleVelocity = sumScale / TouchIDs.Count;
				}
				lastCenter = Center;
				_isTouchPointsChanged = false;
			}
		}

		/// <summary>
		/// p1 and p2 are the current and last centres; p3 and p4 are the current and last positions
		/// of one touch. The angle between the two centre-to-touch vectors is compared with its
		/// supplement, so a vector that flipped direction counts as a small turn. Above 30 degrees
		/// the method returns and leaves the fields untouched. Example: scale velocity is the
		/// length ratio minus one, so lengths 10 then 12 give 0.2.
		/// </summary>
		void CalculateDualManipulation (Point p1, Point p2, Point p3, Point p4)
		{
			Vector vCurrent = new Vector (p1.Y - p3.Y, p1.X - p3.X);
			Vector vLast = new Vector (p2.Y - p4.Y, p2.X - p4.X);
			double radian = TouchUtil.RadianBetween (vCurrent, vLast);
			double supplement = Math.PI - radian;
			//360 degree rotat judgement
			double degOfRotat = Math.Min (radian, supplement);
			if (degOfRotat > ANGLE_THRESHOLD) {
				//ignore this rotate event
				return;
			}

			// When the supplement is the smaller angle, the last-frame points are swapped so the
			// pair is matched the other way round.
			if (radian > supplement) {
				Point temp = p2;
				p2 = p4;
				p4 = temp;
			}			
			Point pCenter = TouchUtil.Interpolate (p1, p3, 0.5);
			Point pLastCenter = TouchUtil.Interpolate (p2, p4, 0.5);
			_translateVelocity.X = pCenter.X - pLastCenter.X;
			_translateVelocity.Y = pCenter.Y - pLastCenter.Y;						
			double lenLastVect = Point.Subtract (p2, p4).Length;
			double lenCurrVect = Point.Subtract (p1, p3).Length;
			_scaleVelocity = lenCurrVect / lenLastVect - 1;
			double angle1 = System.Math.Atan2 (p1.Y - pCenter.Y, p1.X - pCenter.X);
			double angle2 = System.Math.Atan2 (p2.Y - pLastCenter.Y, p2.X - pLastCenter.X);
			bool positive = false;
			// Corrects the difference for wrap-around at ±π, so a move across the negative x-axis
			// still gets the right sign.
			if (angle1 - angle2 > Math.PI) {
				positive = false;
			} else if (angle1 - angle2 < -Math.PI) {
				positive = true;
			} else {
				positive = angle1 > angle2;
			}
			_angleVelocity = positive ? degOfRotat : -degOfRotat;
		}

		#endregion

		#region per-object events
		// Touches and frame ends arrive on the socket thread; EventDispatcher.Update runs them on the
		// main thread, where the object is hit-tested and its events are raised.
		readonly Queue<KeyValuePair<TouchAction, TouchEventArgs>> posted = new Queue<KeyValuePair<TouchAction, TouchEventArgs>> ();
		Vector _totalTranslate = new Vector ();
		double _totalScale = 1;
		double _totalAngle;

		/// <summary>
		/// e null marks the end of a frame.
		/// </summary>
		internal void Post (TouchAction action, TouchEventArgs e)
		{
			lock (posted) {
				posted.Enqueue (new KeyValuePair<TouchAction, TouchEventArgs> (action, e));
			}
		}

		internal void Run (EventDispatcher dispatcher)
		{
			while (true) {
				KeyValuePair<TouchAction, TouchEventArgs> item;
				lock (posted) {
					if (posted.Count == 0)
						return;
					item = posted.Dequeue ();
				}
				if (item.Value == null)
					OnFrame (dispatcher);
				else
					OnTouch (dispatcher, item.Key, item.Value);
			}
		}

		void OnTouch (EventDispatcher dispatcher, TouchAction action, TouchEventArgs e)
		{
			if (action == TouchAction.TouchDown) {
				if (!IsOver (e))
					return;
				if (TouchIDs.Count == 0) {
					_totalTranslate = new Vector ();
					_totalScale = 1;
					_totalAngle = 0;
				}
				AddTouchPoint (e.TouchID);
				Blob.blobs [e.TouchID] = new BlobInfo (e.TouchID, (int)e.X, (int)e.Y, e.Width, e.Height, e.FrameID);
			} else if (!UpdateCaptureTouchInfo (e)) {
				return;
			}
			e.DownObj = Obj;
			if (action == TouchAction.TouchDown) {
				dispatcher.onTouchDown (Obj, e);
			} else if (action == TouchAction.TouchMove) {
				dispatcher.onTouchMove (Obj, e);
			} else {
				dispatcher.onTouchUp (Obj, e);
				RemoveTouchPoint (e.TouchID);
				// The last finger leaving while the object still moves fast flicks it.
				if (TouchIDs.Count == 0 && Math.Sqrt (_translateVelocity.X * _translateVelocity.X + _translateVelocity.Y * _translateVelocity.Y) > TouchOptions.TimeSpanMove_DistThreshold)
					dispatcher.onFlick (Obj, new FlickEventArgs ("Flick", e.X, e.Y, _translateVelocity));
			}
		}

		void OnFrame (EventDispatcher dispatcher)
		{
			if (TouchIDs.Count == 0)
				return;
			bool changed = isTouchPointsChanged;
			Calculate ();
			if (changed) {
				_translateVelocity = new Vector ();
				return;
			}
			if (_translateVelocity.X != 0 || _translateVelocity.Y != 0) {
				_totalTranslate = new Vector (_totalTranslate.X + _translateVelocity.X, _totalTranslate.Y + _translateVelocity.Y);
				dispatcher.onDrag (Obj, new DragEventArgs ("Drag", Center.X, Center.Y, _totalTranslate, _translateVelocity));
			}
			if (TouchIDs.Count > 1 && _scaleVelocity != 0) {
				_totalScale *= 1 + _scaleVelocity;
				dispatcher.onZoom (Obj, new ZoomEventArgs ("Zoom", Center.X, Center.Y, _totalScale, _scaleVelocity));
			}
			if (TouchIDs.Count > 1 && _angleVelocity != 0) {
				_totalAngle += _angleVelocity;
				dispatcher.onRotate (Obj, new RotateEventArgs ("Rotate", Center.X, Center.Y, _totalAngle, _angleVelocity));
			}
		}

		/// <summary>
		/// Touch coordinates have their origin at the top left, the screen's at the bottom left.
		/// </summary>
		bool IsOver (TouchEventArgs e)
		{
			RectTransform rect = Obj == null ? null : Obj.transform as RectTransform;
			if (rect == null || !Obj.activeInHierarchy)
				return false;
			Canvas canvas = Obj.GetComponentInParent<Canvas> ();
			Camera cam = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
			return RectTransformUtility.RectangleContainsScreenPoint (rect, new Vector2 ((float)e.X, Screen.height - (float)e.Y), cam);
		}
		#endregion

		#region private methods

		public BlobInfo GetBlobInfo (int touchID)
		{
			return Blob.blobs [touchID];
		}

		private bool UpdateCaptureTouchInfo (TouchEventArgs e)
		{            
			if (TouchIDs != null && TouchIDs.IndexOf(e.TouchID) >= 0) {
				BlobInfo blob = GetBlobInfo (e.TouchID);
				blob.LastX = blob.X;
				blob.LastY = blob.Y;
				blob.X = e.X;
				blob.Y = e.Y;
				blob.FrameID = e.FrameID;
				blob.Width = e.Width;
				blob.Height = e.Height;
				blob.IsMoving = e.IsMoving;
				blob.IsTimeSpanMoving = e.IsTimeSpanMoving;
				blob.DownObj = e.DownObj;
				return true;
			}
			return false;
		}
		
		#endregion
	}
}
