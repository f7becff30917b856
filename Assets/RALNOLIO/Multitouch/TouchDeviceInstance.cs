/*
 * Implements ITouchManager for the Unity side. Its handlers log touch down and touch up IDs to the
 * Unity console and ignore moves and frame ends. Its properties store resolution, physical screen
 * size and the device serial number.
 */
using UnityEngine;

namespace RALNOLIO.Multitouch
{
    internal class TouchDeviceInstance : ITouchManager
    {
        #region events

        public void onTouchDown(TouchEventArgs e)
        {
            Debug.Log("down :" + e.TouchID);
        }

        /// <summary>
        /// Moves are ignored, so only downs and ups appear in the log.
        /// </summary>
        public void onTouchMove(TouchEventArgs e)
        {

        }


        public void onTouchUp(TouchEventArgs e)
        {
            Debug.Log("up :" + e.TouchID);
        }

        /// <summary>
        /// Nothing happens when a frame ends.
        /// </summary>
        public void onTouchFrameEnd()
        {
        }
        #endregion

        #region properties

        public TouchDeviceInstance()
        {
        }

        public float ResolutionX
        {
            get
            {
                return m_resolutionX;
            }
            set
            {
                m_resolutionX = value;
            }
        }

        public float ResolutionY
        {
            get
            {
                return m_resolutionY;
            }
            set
            {
                m_resolutionY = value;
            }
        }

        public float PhysicalScreenWidth
        {
            get
            {
                return m_physicalWidth;
            }
            set
            {
                m_physicalWidth = value;
            }
        }

        public float PhysicalScreenHeight
        {
            get
            {
                return m_physicalHeight;
            }
            set
            {
                m_physicalHeight = value;
            }
        }

        public string DeviceSerialNumber
        {
            get
            {
                return m_sn;
            }
            set
            {
                m_sn = value;
            }
        }

        /// <summary>
        /// These start at zero or empty, and this class never assigns them, so they change only
        /// through the property setters.
        /// </summary>
        private float m_resolutionX = 0.0f;
        private float m_resolutionY = 0.0f;
        private float m_physicalWidth = 0.0f;
        private float m_physicalHeight = 0.0f;
        private string m_sn = string.Empty;


        #endregion

    }
}
