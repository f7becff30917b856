using System;
using System.Collections.ObjectModel;
using System.Drawing;

namespace RALNOLIO.Multitouch.Client
{
    /// <summary>
    /// A raw touch blob.
    /// </summary>
    internal class RawBlob
    {
        /// <summary>
        /// Init the raw touches.
        /// </summary>
        public static void InitRawBlobBuffer()
        {
            if (rawTouchBlobs == null)
            {
                // 33 slots, matching the 0..32 id range kept by the frame parser.
                rawTouchBlobs = new RawBlob[TouchOptions.INPUT_COUNT_UPPERLIMIT];
            }
            for (int i = 0; i < TouchOptions.INPUT_COUNT_UPPERLIMIT; i++)
            {
                rawTouchBlobs[i] = new RawBlob();
                rawTouchBlobs[i].id = i;
            }
        }
        internal static RawBlob[] rawTouchBlobs = null;

        #region delta moving validation
        /// <summary>
        /// Check the move distance between the old blob and the new blob.
        /// if it is grater than the threshold then invoke the ontouch move.
        /// </summary>
        public static bool CheckIsMoving(int oldx, int oldy, int newx, int newy, int action)
        {
            if (action == TouchMove)
            {
                // Subtracting gives old minus new. For example, (10,10) and (13,14) give (-3,-4)
                // and a distance of 5.
                Point sub = Point.Subtract(new Point(oldx, oldy), new Size(newx, newy));
                double distance = Math.Sqrt(sub.X * sub.X + sub.Y * sub.Y);

                if (distance >= TouchOptions.MoveDistThreshold)
                {
                    return true;
                }
            }
            else
            {
                // Down and up always pass; only a move has to reach the threshold.
                return true;
            }

            return false;
        }
        #endregion

        #region Check the invalid input 
        /// <summary>
        /// check the invalid input here.
        /// right state change:
        /// touch down  -->   touch move or up
        /// touch move  -->   touch move or touch up
        /// touch up    -->   touch down only
        /// </summary>
        /// <param name="action">new action</param>
        /// <param name="lastAction">the last action</param>
        public static bool CheckInputBlob(int inputx, int inputy, int action, int lastAction)
        {
            // A blob that was just created has lastAction TouchUp, so its first accepted action
            // must be a down.
            switch (lastAction)
            {
                case TouchDown:
                    if (action == TouchMove || action == TouchUp)
                    {
                        return true;
                    }
                    break;
                case TouchMove:
                    if (action == TouchMove || action == TouchUp)
                    {
                        return true;
                    }
                    break;
                case TouchUp:
                    if (action == TouchDown)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }
        #endregion

        public const int TouchDown = 0;
        public const int TouchMove = 1;
        public const int TouchUp = 2;

        public int id;
        public bool isNewAction;
        public int lastAction;

        //[important note] VERY IMPORTANT!! 
        //all the modification to this collection must be operate 
        //in main thread. Or there would cause a crash while using in other thread.
        private Collection<RawBlobStruct> waitingList;

        //[important note] these two function must be operate 
        //in main thread. Or there would cause a crash while using in other thread.
        #region enqueue / dequeue (read only and add only)
        public void QueueRawTouch(ref RawBlobStruct rawTouch)
        {
            // lastAction tracks what was queued, not what has been shifted out, so it can run
            // ahead of body.action.
            lastAction = rawTouch.action;
            int listCount = waitingList.Count;

            //filter out repeat moving
            if (listCount > 0)
            {
                //case 1: validate move event, we want that one frame has one move event.
                if (waitingList[listCount - 1].action == RawBlob.TouchMove
                    && rawTouch.action == RawBlob.TouchMove)
                {
                    waitingList[listCount - 1] = rawTouch;
                    return;
                }
            }

            waitingList.Add(rawTouch);
        }

        /// <summary>
        /// Removes the oldest queued event and copies it into body so the properties show it;
        /// returns null when nothing is queued.
        /// </summary>
        public RawBlobStruct? ShiftRawTouch()
        {
            if (waitingList.Count > 0)
            {
                RawBlobStruct oldest = waitingList[0];

                this.body.x = oldest.x;
                this.body.y = oldest.y;
                this.body.w = oldest.w;
                this.body.h = oldest.h;
                this.body.action = oldest.action;

                waitingList.RemoveAt(0);
                return oldest;
            }
            return null;
        }
        #endregion

        #region constructor / properties
        public RawBlob()
            : this(-1, 0, 0, 0, 0, RawBlob.TouchUp, false)
        { }

        public RawBlob(int id, int x, int y, int w, int h, int action, bool isNewAction)
        {
            this.id = id;
            this.body.x = x;
            this.body.y = y;
            this.body.w = w;
            this.body.h = h;
            this.body.action = action;
            this.lastAction = RawBlob.TouchUp;
            this.isNewAction = isNewAction;

            //[important note] the waitingList must not be operate in other thread, there 
            //would be a crash. To operate on this list, the function (queue & shift) must 
            //be implemented in main thread.
            this.waitingList = new Collection<RawBlobStruct>() ;
        }

        public int x
        {
            get
            {
                return this.body.x;
            }
            set
            {
                this.body.x = value;
            }
        }
        public int y
        {
            get
            {
                return this.body.y;
            }
            set
            {
                this.body.y = value;
            }
        }
        public int w
        {
            get
            {
                return this.body.w;
            }
            set
            {
                this.body.w = value;
            }
        }
        public int h
        {
            get
            {
                return this.body.h;
            }
            set
            {
                this.body.h = value;
            }
        }
        public int action
        {
            get
            {
                return this.body.action;
            }
            set
            {
                this.body.action = value;
            }
        }

        public RawBlobStruct body;

        #endregion
    }//*end class RawBlob *//
}
