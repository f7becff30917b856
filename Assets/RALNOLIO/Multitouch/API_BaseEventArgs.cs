/*
 * Event argument types for recognised gestures. BaseGestureEventArgs adds a gesture name, a
 * progress state and a read-only view of the contributing blobs to the touch position held by
 * BaseTouchEventArgs. GestureEventArgs adds click count, touch distance, angle and area. The
 * constructors chain from the widest to the narrowest, so every instance starts in
 * GestureState.Progress, and any metric not supplied stays 0.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RALNOLIO.Multitouch
{
    #region BaseEventArgs

    public class BaseGestureEventArgs : BaseTouchEventArgs
    {
        /// <summary>
        /// Stays null until BlobInfoList is assigned, so TouchBlobs can return null.
        /// </summary>
        ReadOnlyCollection<BlobInfo> touchBlobs; 
        public BaseGestureEventArgs(string gestureName, double centerx, double centery):base(centerx,centery)
        {
            this.GestureName = gestureName;            
            this.GestureState = GestureState.Progress;
        }


        /// <summary>
        ///The blobs that constructure this gesture.
        /// </summary>
        public ReadOnlyCollection<BlobInfo> TouchBlobs
        {
            get
            {
                return touchBlobs;
            }
        }

        /// <summary>
        /// Can only be set from inside the assembly. ReadOnlyCollection wraps the given list rather
        /// than copying it, so later changes to that list show through TouchBlobs.
        /// </summary>
        internal IList<BlobInfo> BlobInfoList
        {
            set
            {
                touchBlobs = new ReadOnlyCollection<BlobInfo>(value);
            }
        }
        public GestureState GestureState { get; internal set; }
        public string GestureName { get; private set; }
    }

    public class GestureEventArgs : BaseGestureEventArgs
    {
        public GestureEventArgs(string gestureName,double centerx,double centery)
            : this(gestureName, centerx, centery, 0)
        {
        }

        public GestureEventArgs(string gestureName, double centerx, double centery,int clickcount) : base(gestureName,centerx,centery)
        {
            this.ClickCount = clickcount;
        }

        /// <summary>
        /// The chained constructors set the click count before the three measurements are assigned
        /// here.
        /// </summary>
        public GestureEventArgs(string gestureName,double centerx,double centery, int clickcount,double touchDist, double angle, double touchArea)
            : this(gestureName,centerx,centery,clickcount)
        {            
            this.TouchArea = touchArea;
            this.TouchDist = touchDist;
            this.Angle = angle;
        }

        public double TouchDist { get; internal set; }

        public double TouchArea { get; internal set; }

        public double Angle { get; internal set; }

        public int ClickCount { get; internal set; }


        #region override method

        public override string ToString()
        {
            return string.Format("GestureEventArgs: FrameID:{0}  X:{1}  Y:{2}  Angle:{3}  TouchArea:{4}  TouchDist:{5}  ClickCount:{6}  GestureState:{7}",
                FrameID, X, Y, Angle, TouchArea, TouchDist, ClickCount, this.GestureState);
        }
        #endregion
    }

    #endregion
}
