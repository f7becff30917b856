/*
 * Core touch-manager contracts. A manager exposes resolution, physical size and serial number and
 * receives touch down, move and up events plus a frame-end call. Gestures hang off that manager
 * through the three handlers.
 */
namespace RALNOLIO.Multitouch
{
    /// <summary>
    /// Values are single bits, so several statuses can be combined in one byte. Bits 16 and 32 are
    /// not named.
    /// </summary>
    internal enum DigitizerStatus : byte
    {
        IntegratedTouch = 1,
        ExternalTouch = 2,
        IntegratedPan = 4,
        ExternalPan = 8,
        MultiInput = 64,
        StackReady = 128
    }

    /// <summary>
    /// Values follow declaration order, so RIGHT is 0, UPRIGHT is 4 and LEFT is 7; the numbers do
    /// not run around the compass.
    /// </summary>
    public enum Direction : int
    {
        RIGHT,
        DOWNRIGHT,
        DOWN,
        DOWNLEFT,
        UPRIGHT,
        UP,
        UPLEFT,
        LEFT
    }

    public enum GestureState : int
    {
        Begin,
        Progress,
        End
    }

    /// <summary>
    /// Each gesture handles down, move and up for one touch event and can reach its owning manager.
    /// </summary>
    public interface IGestureBase
    {
        TouchManager Manager { get; }
        void TouchDownHandler(TouchEventArgs e);
        void TouchMoveHandler(TouchEventArgs e);
        void TouchUpHandler(TouchEventArgs e);
    }

    public interface ITouchManager
    {
        float ResolutionX { get; set; }
        float ResolutionY { get; set; }
        float PhysicalScreenWidth { get; set; }
        float PhysicalScreenHeight { get; set; }
        string DeviceSerialNumber { get; set; }
        void onTouchDown(TouchEventArgs e);
        void onTouchMove(TouchEventArgs e);
        void onTouchUp(TouchEventArgs e);
        void onTouchFrameEnd();
    }

    public enum MTInputMode : int
    {
        DEFAULT_MODE,
        SYSTEM_MODE
    }

    internal enum TouchAction : int
    {
        TouchDown,
        TouchMove,
        TouchUp
    }

    internal enum BlobAttr : int
    {
        ID,
        ACTION,
        X,
        Y,
        W,
        H
    }
}
