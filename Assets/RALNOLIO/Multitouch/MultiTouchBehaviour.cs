/*
 * Unity component whose constructor creates a TouchDeviceInstance and registers it through
 * MultiTouch.Init.
 */
using UnityEngine;
using RALNOLIO.Multitouch.Client;

namespace RALNOLIO.Multitouch
{
    public class MultiTouchBehaviour : MonoBehaviour
    {

        private TouchDeviceInstance m_touchDevice;
	    public MultiTouchBehaviour()
        {
            m_touchDevice = new TouchDeviceInstance();

            MultiTouch.Init(m_touchDevice);
		}
    }
}
