/*
 * Base class for gesture recognisers. Init binds each gesture to a TouchManager. The gesture then
 * receives touch down, move and up callbacks plus a per-frame OnFrame tick, all empty by default,
 * so a subclass overrides only what it needs. Obj resolves the target GameObject: it prefers
 * ResponseObj and falls back to the manager's object.
 */
using UnityEngine;

namespace RALNOLIO.Multitouch
{
	public abstract class BaseGesture : IGestureBase
	{		
		public BaseGesture ()
		{
			GestureEvent = null;
			this.ResponseObj = null;
			this.IsHandledEventsToo = false;
			this.IsActive = true;
		}

		public string GestureEvent { get; internal set; }

		public TouchManager Manager { get; internal set; }
		public bool IsActive { get; set; }
		public GameObject Obj {
			get {
				// When ResponseObj is null this reads Manager, so Init must have run first.
				return ResponseObj == null ? Manager.Obj : ResponseObj;
			}
		}
		public GameObject ResponseObj { get; set; }

		internal virtual bool IsHandledEventsToo { get; set; }

		~BaseGesture ()
		{
			Manager = null;
			this.ResponseObj = null;
		}

		internal virtual void Init (TouchManager manager)
		{
			this.Manager = manager;
		}

		public virtual void TouchDownHandler (TouchEventArgs e)
		{
		}
		public virtual void TouchMoveHandler (TouchEventArgs e)
		{
		}
		public virtual void TouchUpHandler (TouchEventArgs e)
		{
		}

		internal virtual bool IsOnFrameEnabled ()
		{
			return true;
		}

		protected internal virtual void OnFrame (long frameID)
		{
		}

		protected internal virtual void Dispose ()
		{
		}

		protected const long INVALIDFRAME = -10000;
        protected const double INVALIDPOSITION = -10000.0;
	}
}
