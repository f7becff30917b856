// Stand-in for the TouchScript plug-in's GenericDisplayDevice (DPI and resolution of the screen).
using UnityEngine;

namespace TouchScript.Devices.Display
{
    /// <summary>
    /// Reads Screen.dpi; a screen that reports no DPI is taken as the usual desktop 96 DPI.
    /// </summary>
    public class GenericDisplayDevice : IDisplayDevice
    {
        private float dpi;
        private float nativeDPI;
        private Vector2 nativeResolution;

        public GenericDisplayDevice()
        {
            UpdateDPI();
        }

        public string Name
        {
            get { return "Generic Display"; }
        }

        public float DPI
        {
            get { return dpi; }
        }

        public float NativeDPI
        {
            get { return nativeDPI; }
        }

        public Vector2 NativeResolution
        {
            get { return nativeResolution; }
        }

        public void UpdateDPI()
        {
            nativeDPI = Screen.dpi > 0 ? Screen.dpi : 96f;
            dpi = nativeDPI;
            nativeResolution = new Vector2(Screen.width, Screen.height);
        }
    }
}
