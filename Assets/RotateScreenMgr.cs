/*
 * Turns a display to one of the clockwise orientations and keeps the current one in curRotation.
 * On the table's Windows host the turn is done through the display-settings API (display 1 is the
 * primary display); that API is not on this machine, so Rotate only keeps the state.
 */
public static class RotateScreenMgr
{
    /// <summary>
    /// Values are the display API's orientation codes.
    /// </summary>
    public enum Orientations
    {
        DEGREES_CW_0 = 0,
        DEGREES_CW_180 = 2
    }

    public static Orientations curRotation = Orientations.DEGREES_CW_0;

    public static void Rotate(int display, Orientations orientation)
    {
        curRotation = orientation;
    }
}
