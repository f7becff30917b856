/*
 * Static entry point of the gesture layer. Init stores the application's touch manager, passes it
 * to TouchEntry and launches the input client for the configured mode; socket is the only
 * supported mode. The class also keeps a table from GameObjects to their TouchManager, filled by
 * EnableGameObjectGesture, and exposes the version string built by Release.
 */
using System;
using System.Collections;
using RALNOLIO.Multitouch;
using RALNOLIO.Multitouch.Client;
using UnityEngine;

namespace RALNOLIO.Multitouch
{
	public static class MultiTouch
	{
		static ITouchManager m_touchEventManager;
		internal static MTDataClient currClient;

		#region Init
		public static void Init(ITouchManager touchEventManager)
        {
            m_touchEventManager = touchEventManager;
			InternalInit ();
        }		

		/// <summary>
		/// Keyed by GameObject; Hashtable.Add throws if the same object is enabled twice.
		/// </summary>
		internal static Hashtable objTouchManagerDict = new Hashtable ();

		internal static void DisConnect ()
		{
		}

		/// <summary>
		/// Disposes the current client, then creates and initialises a new socket client.
		/// </summary>
		public static void ReConnect ()
		{
			TouchEntry.Init(m_touchEventManager);
			if (currClient != null)
				currClient.Dispose ();
			currClient = new MTSocketClient ();
			currClient.Init ();
		}

		private static void InternalInit ()
		{
			TouchEntry.Init(m_touchEventManager);
			LaunchInputClient (TouchOptions.InputMode);
		}	

		/// <summary>
		/// Keeps the current client if it already has the requested type; otherwise it disposes it,
		/// then creates and initialises the new one. An unsupported mode throws before anything
		/// changes.
		/// </summary>
		internal static void LaunchInputClient (MTInputMode mode)
		{
			Type typeToLaunch = null;
			switch (mode) {
			case MTInputMode.DEFAULT_MODE:
				typeToLaunch = typeof(MTSocketClient);
				break;
			default:
				throw new Exception ("Unkown Input Mode : " + mode.ToString ());
			}
			if (currClient != null) {
				if (currClient.GetType () == typeToLaunch) {
					return;
				} else {
					currClient.Dispose ();
					currClient = null;
				}
			}
			currClient = System.Activator.CreateInstance (typeToLaunch) as MTDataClient;
			currClient.Init ();
		}
		#endregion

		#region Options		
		internal static MTInputMode GetInputMode ()
		{
			return TouchOptions.InputMode;
		}
		internal static void SetInputMode (MTInputMode mode)
		{
			// The client is launched before the option is stored, so if launching throws, the
			// stored mode keeps its old value.
			if (mode != TouchOptions.InputMode) {
				LaunchInputClient (mode);
				TouchOptions.InputMode = mode;
				ShowOrHideMouse ();
			}
		}
		 
		private static void ShowOrHideMouse ()
		{
		}

		#endregion

		#region enable/disable all gesture in a object 

		public static void DisableAllGesture (GameObject obj)
		{
			if (obj == null)
				throw new ArgumentNullException ();
		}

		#endregion

		public static void EnableGameObjectGesture (GameObject g)
		{
			g.AddComponent<EventDispatcher> ();
			TouchManager manager = new TouchManager ();
			manager.Obj = g;
			lock (objTouchManagerDict.SyncRoot)
				objTouchManagerDict.Add (g, manager);
		}

		public static string GetVersion ()
		{
			return Release.fullVersion;
		}

	}	



	internal static class Release
	{		
		//status_majorVer_minorVer_bugfixVer_buildModifies_buildDate		
		static string prefix = "Beta"; //Alpha , Preview ,Pre-Beta, Beta, Beta2,Gamma,



		static int majorVer = 1;

		static int minorVer = 0;

		static int buildVer = 0;
		static int revisionVer= 6901;
		static string buildDate = "20120817";

		public static string fullVersion = prefix + "-" + majorVer + "." + minorVer + "." + buildVer+"."+revisionVer+"."+buildDate;
		public static string mainVersion = majorVer + "." + minorVer;
	}


}
