using UnityEngine;
using System;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// The base class of event arguments.
    /// </summary>
    public abstract class BaseTouchEventArgs : EventArgs
    {
        /// <summary>
        /// Construct a BaseTouchEventArgs instance.
        /// </summary>
        /// <param name="centerx">center x coordinate of the touch</param>
        /// <param name="centery">center y coordinate of the touch</param>
        public BaseTouchEventArgs(double centerx, double centery)
        {
            X = centerx;
            Y = centery;
            // The frame id is read when the event is created, so it tags the frame that was
            // current at that moment.
            FrameID = TouchEntry.CurrFrameID;
            // TickCount wraps around after about 24.9 days, so differences between timestamps
            // taken across the wrap come out wrong.
            TimeStamp = System.Environment.TickCount;
        }

        /// <summary>
        /// x coordinate in base touch event.
        /// </summary>
        public double X { get; private set; } // in normailized coordination
        /// <summary>
        /// y coordinate in base touch event.
        /// </summary>
        public double Y { get; private set; } // in normailized coordination
        /// <summary>
        /// the frame id when this event is created.
        /// </summary>
        public long FrameID { get; internal set; }

        /// <summary>
        /// the time millseconds when this event is created.
        /// </summary>
        internal int TimeStamp { get; private set; }
    }

    /// <summary>
    /// Touch down, touch move, touch up event arguments type. 
    /// </summary>
    public sealed class TouchEventArgs : BaseTouchEventArgs
    {
        /// <summary>
        /// Construct a TouchEventArgs instance.
        /// </summary>
        /// <param name="id">CV touch id</param>
        /// <param name="centerx">center x coordinate</param>
        /// <param name="centery">center y coordinate</param>
        /// <param name="width">touch width</param>
        /// <param name="height">touch height</param>
        internal TouchEventArgs(int id, int centerx, int centery, int width, int height)
            : base(centerx, centery)
        {
            // The id field and width and height are stored exactly as given, in the same units as
            // the coordinates.
            TouchID = id;
            Width = width;
            Height = height;
            IsMoving = false;
            IsTimeSpanMoving = false;
        }

        /// <summary>
        /// Game object associated to this event.
        /// </summary>
        public GameObject DownObj { get; internal set; }
        /// <summary>
        /// touch down id of this object.
        /// </summary>
        public int TouchID { get; internal set; }
        /// <summary>
        /// width of this touch.
        /// </summary>
        public int Width { get; private set; }
        /// <summary>
        /// height of this touch.
        /// </summary>
        public int Height { get; private set; }

        public bool IsMoving { get; internal set; }

        internal bool IsTimeSpanMoving { get; set; }
        /// <summary>
        /// short text representation of this event only for debugging.
        /// </summary>
        /// <returns>short text representation of this event for debugging</returns>
        public override string ToString()
        {
            return String.Format("TouchEventArgs: FrameID:{0}   ID:{1}  X:{2}  Y:{3}  Width:{4}  Height:{5}",
                FrameID, TouchID, X, Y, Width, Height);
        }
    }

    /// <summary>
    /// Manipulate gesture event arguments type.
    /// </summary>
    public sealed class ManipulateEventArgs : BaseGestureEventArgs
    {
        /// <summary>
        /// Create a ManipulateEventArgs instance.
        /// </summary>
        /// <param name="centerx">center x coordinate of this manipulate event</param>
        /// <param name="centery">center y coordinate of this manipulate event</param>
        /// <param name="deltaVector">manipulate vector</param>
        /// <param name="deltaScale">manipulate sacle value</param>
        /// <param name="deltaAngle">manipulate angle value</param>
        /// <param name="rotateCt">rotate center point of this manipulate event</param>
        public ManipulateEventArgs(string gestureName, double centerx, double centery, Vector deltaVector, double deltaScale, double deltaAngle, Point rotateCt)
            : base(gestureName, centerx, centery)
        {
            DeltaVector = deltaVector;
            DeltaScale = deltaScale;
            DeltaAngle = deltaAngle;
            RotateCenter = rotateCt;
        }

        /// <summary>
        /// gesture name.
        /// </summary>
        public new string GestureName { get { return base.GestureName; } }
        /// <summary>
        /// the delta scale of the manipulate gesture.
        /// </summary>
        public double DeltaScale { get; private set; }
        /// <summary>
        /// the delta rotate angle of the manipulate gesture.
        /// </summary>
        public double DeltaAngle { get; private set; }
        /// <summary>
        /// the delta vector of the manipulate gesture
        /// </summary>
        public Vector DeltaVector { get; private set; }
        /// <summary>
        /// rotate center of the manipulate gesture.
        /// </summary>
        public Point RotateCenter { get; private set; }

        /// <summary>
        /// Short text representation of this event only for debugging.
        /// </summary>
        /// <returns>short text representation of this event for debugging</returns>
        public override string ToString()
        {
            // GestureName does not appear in this text, unlike the other gesture events.
            return String.Format("ManipulateEventArgs: FrameID:{0}  X:{1}  Y:{2}  DeltaVector:{3}  DeltaScale:{4}  DeltaAngle:{5}  RotateCenter:{6}  GestureState:{7}",
                FrameID, X, Y, DeltaVector, DeltaScale, DeltaAngle, RotateCenter, this.GestureState);
        }
    }

    /// <summary>
    /// Drag gesture event arguments type.
    /// </summary>
    public sealed class DragEventArgs : BaseGestureEventArgs
    {
        /// <summary>
        /// Construct a DragEventArgs instance.
        /// </summary>
        /// <param name="centerx">center x coordinate of this drag event</param>
        /// <param name="centery">center y coordinate of this drag event</param>
        /// <param name="totalVector">total vector of this drag event</param>
        /// <param name="deltaVector">delta vector of this drag event</param>
        public DragEventArgs(string gestureName, double centerx, double centery, Vector totalVector, Vector deltaVector)
            : base(gestureName, centerx, centery)
        {
            TotalVector = totalVector;
            DeltaVector = deltaVector;
        }

        /// <summary>
        /// total vector of the drag gesture.
        /// </summary>
        public Vector TotalVector { get; private set; }
        /// <summary>
        /// the delta vector of the drag gesture.
        /// </summary>
        public Vector DeltaVector { get; private set; }

        /// <summary>
        /// delta horizontal change of the drag gesture.
        /// </summary>
        public double HorizontalChange
        {
            get { return this.DeltaVector.X; }
        }

        /// <summary>
        /// delta vertical change of the drag gesture.
        /// </summary>
        public double VerticalChange
        {
            get { return this.DeltaVector.Y; }
        }

        /// <summary>
        /// Short text representation of this event only for debugging.
        /// </summary>
        /// <returns>short text representation of this event for debugging</returns>
        public override string ToString()
        {
            return String.Format("DragMoveEventArgs: FrameID:{0}  Event:{1}  X:{2}  Y:{3}  TotalVector:{4}  DeltaVector:{5}  GestureState:{6}",
                FrameID, GestureName, X, Y, TotalVector, DeltaVector, this.GestureState);
        }
    }

    /// <summary>
    /// Flick gesture event arguments type.
    /// </summary>
    public sealed class FlickEventArgs : BaseGestureEventArgs
    {
        /// <summary>
        /// Construct a FlickEventArgs instance.
        /// </summary>
        /// <param name="totalVector">total vector of flick gesture</param>
        public FlickEventArgs(string gestureName, double centerx, double centery, Vector totalVector)
            : base(gestureName, centerx, centery)
        {
            TotalVector = totalVector;
            // The direction is worked out once in the constructor, so it always matches the total
            // vector given at creation.
            Direction = TouchUtil.Cal8Direction(TotalVector);
        }

        /// <summary>
        /// total vector of flick gesture
        /// </summary>
        public Vector TotalVector { get; private set; }

        /// <summary>
        /// eight direction of flick gesture
        /// </summary>
        public Direction Direction { get; private set; }
        /// <summary>
        /// Short text representation of this event only for debugging.
        /// </summary>
        /// <returns>short text representation of this event for debugging</returns>
        public override string ToString()
        {
            return String.Format("FlickEventArgs: FrameID:{0}  Event:{1}  X:{2}  Y:{3}  TotalVector:{4}   Direction:{5}   GestureState:{6}",
                FrameID, GestureName, X, Y, TotalVector, Direction, this.GestureState);
        }
    }

    /// <summary>
    /// Zoom gesture event arguments type.
    /// </summary>
    public sealed class ZoomEventArgs : BaseGestureEventArgs
    {
        /// <summary>
        /// Construct a ZoomEventArgs instance.
        /// </summary>
        /// <param name="centerx">center x coordinate of this zoom event</param>
        /// <param name="centery">center y coordinate of this zoom event</param>
        /// <param name="totalScale">total scale of this zoom event</param>
        /// <param name="deltaScale">delta scale of this zoom event</param>
        public ZoomEventArgs(string gestureName, double centerx, double centery, double totalScale, double deltaScale)
            : base(gestureName, centerx, centery)
        {
            TotalScale = totalScale;
            DeltaScale = deltaScale;
        }

        /// <summary>
        /// total scale of the zoom gesture.
        /// </summary>
        public double TotalScale { get; private set; }

        /// <summary>
        /// delta scale of the zoom gesture.
        /// </summary>
        public double DeltaScale { get; private set; }

        /// <summary>
        /// Short text representation of this event only for debugging.
        /// </summary>
        /// <returns>short text representation of this event for debugging</returns>
        public override string ToString()
        {
            return String.Format("ZoomEventArgs: FrameID:{0}  X:{1}  Y:{2}  TotalScale:{3}  DeltaScale:{4}  GestureState:{5}",
                FrameID, X, Y, TotalScale, DeltaScale, this.GestureState);
        }
    }

    /// <summary>
    /// Rotate gesture event arguments type.
    /// </summary>
    public sealed class RotateEventArgs : BaseGestureEventArgs
    {
        /// <summary>
        /// Construct a RotateEventArgs instance. 
        /// </summary>
        /// <param name="rotateCtx">rotate center x coordinate of this rotate event</param>
        /// <param name="rotateCty">rotate center y coordinate of this rotate event</param>
        /// <param name="totalAngle">total angle of this rotate event</param>
        /// <param name="deltaAngle">delta angle of this rotate event</param>
        public RotateEventArgs(string gestureName, double rotateCtx, double rotateCty, double totalAngle, double deltaAngle)
            : base(gestureName, rotateCtx, rotateCty)
        {
            DeltaAngle = deltaAngle;
            TotalAngle = totalAngle;
        }

        /// <summary>
        /// total angle of the rotate gesture.
        /// </summary>
        public double TotalAngle { get; private set; }

        /// <summary>
        /// delta angle of the rotate gesture.
        /// </summary>
        public double DeltaAngle { get; private set; }

        /// <summary>
        /// check if the rotate gesture is clock wise.
        /// </summary>
        public bool IsClockWise { get; internal set; }

        /// <summary>
        /// Short text representation of this event only for debugging.
        /// </summary>
        /// <returns>short text representation of this event for debugging</returns>
        public override string ToString()
        {
            return String.Format("RotateEventArgs: FrameID:{0}  X:{1}  Y:{2}  TotalAngle:{3}  DeltaAngle:{4}  IsClockWise:{5}  GestureState:{6}",
                FrameID, X, Y, TotalAngle, DeltaAngle, IsClockWise, this.GestureState);
        }
    }
}
