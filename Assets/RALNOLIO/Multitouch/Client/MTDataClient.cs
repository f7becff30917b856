/*
 * MouseInput is a single shared instance that turns mouse down, move and up calls into one touch
 * row read through GetMouseTouchData. MTDataClient takes each frame's collection of int rows and
 * copies each row into the RawBlob buffer slot for its ID. It then passes the row to
 * TouchEntry.UpdateTouchEntry and finally advances the frame with TouchEntry.OnTouchEnterFrame.
 * Init must run before UpdateFrameTouchData, because RawTouchBlobs is null until Init assigns the
 * shared buffer.
 */
using System;
using System.Collections.ObjectModel;

namespace RALNOLIO.Multitouch.Client
{
    public class MouseInput
    {
        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static MouseInput _Instance = null;
        private MouseInput()
        {
            this.EnableMouseInput = true;
        }

        public bool EnableMouseInput { get; set; }

        /// <summary> 是否有效的按下 </summary>
        public bool IsValidTouch { get; private set; }

        public int MouseAction { get; private set; }

        /// <summary> 是否被按下 如果按下就一直保持按下 如果松开就断开  </summary>
        public bool IsMouseDown { get; private set; }

        public int MouseDownX { get; private set; }

        public int MouseDownY { get; private set; }

        public long MouseDownFrame { get; private set; }

        public int CurrMouseX { get; private set; }

        public int CurrMouseY { get; private set; }

        public static MouseInput Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MouseInput();
                }

                return _Instance;
            }
        }

        public void Init()
        {
            this.MouseDownY = this.MouseDownX = this.CurrMouseY = this.CurrMouseX = 0;
            // A far negative frame number means no press is on record after Init.
            this.MouseDownFrame = -10000;
            this.IsValidTouch = this.IsMouseDown = false;
        }

        public void Dispose()
        {

        }

        public void TestIsValidTouch()
        {
        }

        public int[] GetMouseTouchData()
        {
            // Row order is ID, action, x, y, width, height, with a fixed 25 by 25 size. The row is
            // built before the action advances, so the caller still receives the down.
            var touchData = new[] { TouchOptions.MOUSE_TOUCH_ID, this.MouseAction, this.CurrMouseX, this.CurrMouseY, 25, 25 };
            // A down is reported once and then advances to a move, so a press yields one down row
            // followed by move rows. An up stays set until the next press.
            if (this.MouseAction == RawBlob.TouchDown)
            {
                this.MouseAction = RawBlob.TouchMove;
            }
            else if (this.MouseAction == RawBlob.TouchUp)
            {
                // Each read of an up row clears IsValidTouch, while MouseAction itself stays
                // TouchUp.
                this.IsValidTouch = false;
            }

            return touchData;
        }

        internal void HandleMouseDown(Int32 xx, Int32 yy)
        {
            // A second down while still pressed is ignored, so the press position and
            // MouseDownFrame keep the first press.
            if (!this.IsMouseDown)
            {
                this.MouseDownX = this.CurrMouseX = xx;
                this.MouseDownY = this.CurrMouseY = yy;
                this.IsMouseDown = true;
                this.MouseAction = RawBlob.TouchDown;
                this.MouseDownFrame = TouchEntry.CurrFrameID;
                this.IsValidTouch = false;
            }
        }

        /// <summary>
        /// Only the coordinates change here. MouseAction is untouched, so once a down has been read
        /// the following rows report TouchMove at the new point.
        /// </summary>
        internal void HandleMouseMove(Int32 xx, Int32 yy)
        {
            this.CurrMouseX = xx;
            this.CurrMouseY = yy;
        }

        /// <summary> 是否有有效的点击存在 </summary>
        /// <returns></returns>
        private Boolean IsTrueTouchPointExist()
        {
            return false;
        }

        /// <summary>
        /// This runs even with no earlier down and still sets TouchUp at the given point.
        /// </summary>
        internal void HandleMouseUp(Int32 xx, Int32 yy)
        {
            this.CurrMouseX = xx;
            this.CurrMouseY = yy;
            this.IsMouseDown = false;
            this.MouseAction = RawBlob.TouchUp;
        }
    }

    /// <summary>
    /// 多点触控数据的管理类，收集触控数据，发送至消息分派器
    /// </summary>
    internal class MTDataClient
    {
        public const string TOUCH_DATA_PREFIX = "MultiTouch_FrameID=";

        /// <summary>
        /// Holds the Environment.TickCount milliseconds from the last UpdateFrameTouchData call,
        /// and 0 after Init.
        /// </summary>
        private Int32 activeDataTimeStamp;

        public MTDataClient()
        {

        }

        /// <summary>
        /// Update timestamp
        /// </summary>
        public int ActiveDataTimeStamp
        {
            get { return this.activeDataTimeStamp; }
        }

        /// <summary>
        /// Blob-data
        /// </summary>
        public RawBlob[] RawTouchBlobs { get; private set; }

        public virtual void Init()
        {
            this.activeDataTimeStamp = 0;
            RawBlob.InitRawBlobBuffer();
            // Arrays are references, so RawTouchBlobs and RawBlob.rawTouchBlobs are the same
            // buffer and writes through either one are seen by both.
            this.RawTouchBlobs = RawBlob.rawTouchBlobs;
        }

        public virtual void Dispose()
        {

        }

        #region   Private

        /// <summary>
        /// Print touch-data
        /// </summary>
        private void TraceFrameTouchData(Collection<Int32[]> touchDatas)
        {
            // Builds one line of text, for example frame 7 with one row of id 3, action 1, x 10, y
            // 20, w 25, h 25 gives "MultiTouch_FrameID=7##ID=3;action=1;x=10;y=20;w=25;h=25", with
            // one "##" section per row.
            Int32 touchDataCount = touchDatas.Count;
            String frameText = TOUCH_DATA_PREFIX + TouchEntry.CurrFrameID;
            for (Int32 i = 0; i < touchDataCount; ++i)
            {
                Int32[] data = touchDatas[i];
                Int32 id = data[(Int32)BlobAttr.ID];
                Int32 action = data[(Int32)BlobAttr.ACTION];
                Int32 xx = data[(Int32)BlobAttr.X];
                Int32 yy = data[(Int32)BlobAttr.Y];
                Int32 ww = data[(Int32)BlobAttr.W];
                Int32 hh = data[(Int32)BlobAttr.H];

                frameText += "##";
                frameText += "ID=" + id + ";";
                frameText += "action=" + action + ";";
                frameText += "x=" + xx + ";";
                frameText += "y=" + yy + ";";
                frameText += "w=" + ww + ";";
                frameText += "h=" + hh;
            }
        }

        public void UpdateFrameTouchData(long frameID, long timeStamp, Collection<int[]> touchDatas)
        {
            try
            {
                // The stamp is taken before any row is read, so it updates even when the rows
                // later throw.
                this.activeDataTimeStamp = Environment.TickCount;

                // Handle input
                Int32 touchDataCount = touchDatas.Count;

                for (Int32 i = 0; i < touchDataCount; ++i)
                {
                    Int32[] data = touchDatas[i];
                    Int32 id = data[(Int32)BlobAttr.ID];
                    // A row whose ID has no slot in RawTouchBlobs is skipped.
                    if (this.IsBeyondMaxTouchCount(id))
                    {
                        continue;
                    }
                    RawBlob blob;
                    Int32 action = data[(Int32)BlobAttr.ACTION];
                    Int32 xx = data[(Int32)BlobAttr.X];
                    Int32 yy = data[(Int32)BlobAttr.Y];
                    // Each slot is reused from frame to frame, and only the fields written below
                    // are overwritten.
                    blob = this.RawTouchBlobs[id];
                    blob.action = action;
                    blob.x = xx;
                    blob.y = yy;
                    blob.w = data[(Int32)BlobAttr.W];
                    blob.h = data[(Int32)BlobAttr.H];
                    blob.isNewAction = true;


                    // Update the Touchtable
                    TouchEntry.UpdateTouchEntry(blob.id, (TouchAction)blob.action, blob.x, blob.y, blob.w, blob.h);
                    // lastAction is written after TouchEntry has taken the row, so it holds the
                    // action of the row just processed.
                    blob.lastAction = action;

                }
                // Any exception, such as a short row, is swallowed, and that frame is then never
                // advanced.
                TouchEntry.OnTouchEnterFrame();

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Advances TouchEntry by one frame without writing any RawBlob slot.
        /// </summary>
        internal void UpdateFrame(Collection<Int32> comeIDs)
        {
            CheckIsTouchAlive(comeIDs);
            TouchEntry.OnTouchEnterFrame();
        }

        /// <summary>
        /// 检验当前触屏是否存活
        /// </summary>
        private void CheckIsTouchAlive(Collection<int> comeIDs)
        {
        }

        /// <summary>
        /// 查看当前允许的最多触点数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private Boolean IsBeyondMaxTouchCount(Int32 id)
        {
            // Valid IDs run from 0 to MaxTouchCount minus 1. With MaxTouchCount 10, both id -1 and
            // id 10 are rejected, and RawTouchBlobs must have at least MaxTouchCount slots.
            return id < 0 || id >= TouchOptions.MaxTouchCount;
        }


        #endregion
    }
}
