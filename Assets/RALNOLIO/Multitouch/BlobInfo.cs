using System;
using UnityEngine;

namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// State of one touch point, holding its down, previous and current screen position and the
    /// matching world points.
    /// </summary>
    public class BlobInfo
    {
        internal Int32 pauseFrame;

        /// <summary>
        /// Current touch ID for each touch
        /// </summary>
        public Int32 ID { get; internal set; }

        /// <summary>
        /// Number of ID at the first touch
        /// </summary>
        public Int64 FrameID { get; internal set; }

        /// <summary> 是否被点击 </summary>
        internal Boolean IsTimeSpanMoving { get; set; }

        /// <summary> 被创建的帧数 </summary>
        internal Int64 TouchDownFrameID { get; set; }

        /// <summary> 接受消失的帧数 </summary>
        internal Int64 TouchUpFrameID { get; set; }

        /// <summary> X 仍然在移动 </summary>
        public Boolean IsMoving { get; internal set; }

        /// <summary> Y 首次按下的X坐标 </summary>
        public Double DownX { get; internal set; }

        /// <summary> Y 首次按下的Y坐标 </summary>
        public Double DownY { get; internal set; }

        /// <summary> 按下时候的世界坐标 </summary>
        public Vector3 DownUP { get; internal set; }

        /// <summary> X Touch X coordinate </summary>
        public Double X { get; internal set; }

        /// <summary> Y Touch Y coordinate </summary>
        public Double Y { get; internal set; }

        /// <summary> 世界坐标 </summary>
        public Vector3 UP { get; internal set; }

        /// <summary> 最后的X方向的值 </summary>
        public Double LastX { get; internal set; }

        /// <summary> 最后的Y方向的值 </summary>
        public Double LastY { get; internal set; }

        /// <summary> 最后的世界坐标 </summary>
        public Vector3 LastUP { get; internal set; }

        /// <summary> 长度 </summary>
        public Int32 Width { get; internal set; }

        /// <summary> 高度 </summary>
        public Int32 Height { get; internal set; }

        public Point Center { get { return new Point((Int32)X, (Int32)Y); } }

        /// <summary> 第一次被按下的物体 </summary>
        public GameObject DownObj { get; internal set; }

        /// <summary> 最后接触的物体 </summary>
        public GameObject LastObj { get; set; }

        /// <summary>
        /// Down, current and last positions all start at the touch-down point, so the first update
        /// reports no movement. TouchUpFrameID is -1 until the touch is lifted.
        /// </summary>
        internal BlobInfo(Int32 touchId, Int32 xx, Int32 yy, Int32 ww, Int32 hh, Int64 frameId)
        {
            this.ID = touchId;
            FrameID = frameId;
            TouchDownFrameID = frameId;
            TouchUpFrameID = -1;
            Width = ww;
            Height = hh;
            DownX = X = LastX = xx;
            DownY = Y = LastY = yy;
            // Screen coordinates go to world space through Camera.main with z of 0, so a main
            // camera must exist when a touch is created.
            DownUP = LastUP = UP = Camera.main.ScreenToWorldPoint(new Vector3(xx, yy));
            IsMoving = false;
            IsTimeSpanMoving = false;
            pauseFrame = 0;
        }
        ~BlobInfo()
        {
            GC.SuppressFinalize(this);
        }

        internal BlobInfo Clone()
        {
            // The copy is built from the current X and Y truncated to integers, so its fractional
            // part is lost. Its world points are recomputed from that position instead of being
            // copied.
            return new BlobInfo(this.ID, (Int32)X, (Int32)Y, this.Width, this.Height, this.FrameID)
            {
                DownObj = this.DownObj,
                DownX = this.DownX,
                DownY = this.DownY,
                LastX = this.LastX,
                LastY = this.LastY,
                TouchDownFrameID = this.TouchDownFrameID,
                IsMoving = this.IsMoving,
                IsTimeSpanMoving = this.IsTimeSpanMoving
            };
        }

        /// <summary>
        /// Movement is judged against the down point, not the last frame, so slow drift still
        /// counts once it passes the threshold on either axis.
        /// </summary>
        internal bool HasMovedFromStart(double threshold)
        {
            return !Blob.HasNotMoved(X, Y, DownX, DownY, threshold);
        }

        public override String ToString()
        {
            return String.Format(
                "BlobInfo: FrameID:{0}  ID:{1}  X:{2}  Y:{3}  LastX:{4}  LastY:{5}  DownX:{6}  DownY:{7}  Width:{8}  Height:{9}  IsMoving:{10}",
                FrameID, ID, X, Y, LastX, LastY, DownX, DownY, Width, Height, IsMoving);
        }
    }
}
