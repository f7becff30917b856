/*
 * Keeps a static table of tracked touches, where touchIDs lists the IDs currently present and
 * blobs holds one BlobInfo per ID, indexed directly by the touch ID. UpdateTouchBlob creates an
 * entry the first time an ID appears. For a known ID it moves the current position into the Last
 * fields before overwriting. RemoveTouchBlob only drops the ID from touchIDs and leaves the array
 * slot in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALNOLIO.Multitouch
{
    class Blob
    {
        /// <summary> 用来存放Frame中所有的Blob 存放的是Touch的ID </summary>
        internal static System.Collections.ObjectModel.Collection<Int32> touchIDs = new System.Collections.ObjectModel.Collection<int>();

        /// <summary> 光斑的数组 存放的是对象 有需要的信息 </summary>
        internal static BlobInfo[] blobs = new BlobInfo[TouchOptions.INPUT_COUNT_UPPERLIMIT];


        private bool _isClicked;
        private bool _isDoubleClicked;

        /// <summary> 更改BlobInfo的内容 </summary>
        public static void UpdateTouchBlob(Int32 touchId, Int32 xx, Int32 yy, Int32 ww, Int32 hh, Int64 frameId)
        {
            // touchId must lie within blobs' length, because it is used directly as the array
            // index in both branches.
            if (touchIDs.Contains(touchId))
            {
                // The previous screen and world positions are saved first, so LastX, LastY and
                // LastUP stay one update behind.
                blobs[touchId].LastX = blobs[touchId].X;
                blobs[touchId].LastY = blobs[touchId].Y;
                blobs[touchId].LastUP = blobs[touchId].UP;

                blobs[touchId].X = xx;
                blobs[touchId].Y = yy;
                blobs[touchId].Width = ww;
                blobs[touchId].Height = hh;
                blobs[touchId].FrameID = frameId;

                blobs[touchId].UP = Camera.main.ScreenToWorldPoint(new Vector3(xx, yy));
            }
            else
            {
                touchIDs.Add(touchId);
                blobs[touchId] = new BlobInfo(touchId, xx, yy, ww, hh, frameId);
            }
        }

        public static void RemoveTouchBlob(int touchId)
        {
            if (touchIDs.Contains(touchId))
            {
                touchIDs.Remove(touchId);
            }
        }

        internal bool IsClicked
        {
            get { return _isClicked; }
            set { _isClicked = value; }
        }

        internal bool IsDoubleClicked
        {
            get { return _isDoubleClicked; }
            set { _isDoubleClicked = value; }
        }

        /// <summary>
        /// Each axis is checked on its own with a strict less-than. With threshold 5, dx 4 and dy 5
        /// give false, so the touch counts as moved.
        /// </summary>
        public static bool HasNotMoved(double x1, double y1, double x2, double y2, double threshold)
        {
            return (Math.Abs(x1 - x2) < threshold && Math.Abs(y1 - y2) < threshold);
        }
    }
}
