/*
 * Bridge between the input client and the application's touch manager. A raw touch update arrives
 * as an ID, an action and coordinates; it is wrapped in TouchEventArgs and forwarded to the
 * matching down, move or up handler. Resolution and device-info updates are copied onto the
 * manager. OnTouchEnterFrame closes a frame: it recalculates gesture managers, advances
 * CurrFrameID and signals frame end. Init must run first, because every forwarding call uses the
 * stored manager.
 */
using System;
using RALNOLIO.Multitouch.Client;
using UnityEngine;

namespace RALNOLIO.Multitouch
{
	internal static class TouchEntry
	{
		internal static GameObject currentDisobj;

		static RawBlob[] rawTouchBlobs;

        private static ITouchManager m_touchEventManager;

        internal static void Init(ITouchManager touchEventManager)
        {
            m_touchEventManager = touchEventManager;
        }

		internal static long CurrFrameID=0;



		#region internal class methods

        internal static void UpdateTouchEntry(int id, TouchAction action, int x, int y, int width, int height)
        {
            // Records each new ID once in the shared Blob.touchIDs list, before the event is
            // dispatched.
            if (Blob.touchIDs.IndexOf(id) < 0)
                Blob.touchIDs.Add(id);

            HandleTouchEvent(id, x, y, width, height, action);
        }

        internal static void OnResolutionUpdate(int x, int y)
        {
            m_touchEventManager.ResolutionX = x;
            m_touchEventManager.ResolutionY = y;
        }

        internal static void OnDeviceInfoUpdate(string sn, int width, int height)
        {
            m_touchEventManager.DeviceSerialNumber = sn;
            m_touchEventManager.PhysicalScreenWidth = width;
            m_touchEventManager.PhysicalScreenHeight = height;
        }

        internal static void OnTouchEnterFrame()
        {            
            TouchManager[] touchmanagers = Managers();
            if (touchmanagers != null)
            {
                for (int i = 0; i < touchmanagers.Length; ++i)
                {
                    // Calculated on the main thread (EventDispatcher.Update), after this frame's touches.
                    touchmanagers[i].Post(0, null);
                }
            }            
            // The counter moves before onTouchFrameEnd, so handlers called there already see the
            // next frame's ID.
            CurrFrameID++;
            m_touchEventManager.onTouchFrameEnd();
        }
			
		private static void HandleTouchEvent (int id, int x, int y, int width, int height, TouchAction action)
		{
			TouchEventArgs te = new TouchEventArgs (id, x, y, width, height);
			switch (action) {
			case TouchAction.TouchDown:
                m_touchEventManager.onTouchDown(te);
				break;
			case TouchAction.TouchMove:
                m_touchEventManager.onTouchMove(te);
				break;
			case TouchAction.TouchUp:
                m_touchEventManager.onTouchUp(te);
				break;
			// Any other action is dropped without raising an event.
			default:
				break;
			}
			foreach (TouchManager manager in Managers())
			{
				manager.Post(action, te);
			}
		}

		private static TouchManager[] Managers ()
		{
			lock (MultiTouch.objTouchManagerDict.SyncRoot)
			{
				TouchManager[] managers = new TouchManager[MultiTouch.objTouchManagerDict.Count];
				MultiTouch.objTouchManagerDict.Values.CopyTo(managers, 0);
				return managers;
			}
		}

		private static GameObject MatchGameObject (GameObject g)
		{
			GameObject[] keyArr = new GameObject[MultiTouch.objTouchManagerDict.Count];
			MultiTouch.objTouchManagerDict.Keys.CopyTo(keyArr, 0);
			return keyArr [0];
		}

		#endregion	
	}
}
