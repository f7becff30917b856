/*
 * Traces the mouse on screen while the left button is held, drawing a 1-pixel segment from the
 * previous OnGUI mouse position to the current one.
 */
using LordeTra;
using LordeTra.Phone;
using UnityEngine;

public class TestDrawingLine : MonoBehaviour
{
    public Vector2 prePos;
    private bool start;

    void OnGUI()
    {
        if (Input.GetMouseButton(0))
        {
            // On the first frame of a press, the start is set to the current position, so the
            // stroke does not jump from where the last one ended.
            if (!start)
            {
                prePos = Event.current.mousePosition;
                start = true;
            }
            Drawing.DrawLine(prePos, Event.current.mousePosition, 1f);
            prePos = Event.current.mousePosition;
        }
        else
        {
            start = false;
        }
    }
}
