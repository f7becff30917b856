/*
 * Global settings for the gesture layer. They cover where the touch server is reached and how many
 * touches are accepted. They also hold the frame and distance thresholds that tell clicks, moves
 * and multi-clicks apart, plus the raw-data request type and resolution, and the input mode. The
 * values are plain statics read by the rest of the layer, so a change takes effect on the next
 * read.
 */
using System;
using RALNOLIO.Multitouch.Client;

namespace RALNOLIO.Multitouch
{
	public static class TouchOptions
	{
		public static string IP_Address = "127.0.0.1";
        internal static int Port = 21555;

		public static bool Mouse2Touch = true;
		internal static uint MaxTouchCount = 33;
		internal static int MEANTIMETHRESHOLD = 30;//frame number
		public static int NoneInputTimeSpan= 30;//mill seconds

		internal static bool IsDoubleClickEnabled = true;
		internal const int TOUCH_COUNT_UPPERLIMIT = 32;
		internal const int MOUSE_TOUCH_ID = 32;
		internal const int INPUT_COUNT_UPPERLIMIT = 33;

		internal const int TimePerFrame = 15;

		public static int ClickDistThreshold = 40;	
		internal static int PauseFrameThreshold = 10;
		public static int ClickFrameThreshold = 15;
		internal static int MultiClickFrameThreshold = 15;
		internal static int MultiTouchCount = 3;
		public static long DelayRecognizeFrameCount = 2;

		public static int MoveDistThreshold = 1;

		public static int TimeSpanMove_FrameSpan = 10;
		public static int TimeSpanMove_DistThreshold = 10;


		public static ConnectRequestType Request = ConnectRequestType.RQST_RAWDATA_ALL;
		public static int MAX_RAWDATA_RESOLUTION_X = 32768;
		public static int MAX_RAWDATA_RESOLUTION_Y = 32768;


		/// <summary>
		/// Set SetMaxTouchCount to more than 0 and less than 34;
		/// </summary>
		/// <param name="count">New MaxTouchCount</param>
		public static void SetMaxTouchCount (uint count)
		{
			// Accepts 1 to INPUT_COUNT_UPPERLIMIT inclusive. Zero or anything larger throws and
			// leaves MaxTouchCount unchanged.
			if (count > 0 && count <= INPUT_COUNT_UPPERLIMIT) {
				MaxTouchCount = count;
			} else {
				throw new Exception ("param: [ count ] is out of range.");
			}
		}

		internal static MTInputMode InputMode = MTInputMode.DEFAULT_MODE;

		internal static bool TO_SET_RAWDATA_RESOLUTION;
	}
}
