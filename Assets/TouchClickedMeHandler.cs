/*
 * Static relay for click positions: listeners subscribe through clickMeEvent, and HandleClickEvent
 * forwards a position to every subscriber, or does nothing when none exist.
 */
using UnityEngine;

public static class TouchClickedMeHandler
{
    public delegate void ClickMeEvent(Vector2 position);

    private static event ClickMeEvent eventsHandler;

    public static event ClickMeEvent clickMeEvent
    {
        add
        {
            eventsHandler += value;
        }
        remove
        {
            eventsHandler -= value;
        }
    }
    public static void HandleClickEvent(Vector2 pos)
    {
        if (eventsHandler != null)
        {
            eventsHandler(pos);
        }
    }
}
