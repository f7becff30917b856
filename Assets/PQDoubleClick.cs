using UnityEngine;
using TouchScript.Gestures;
using UnityEngine.UI;
using TouchScript.Behaviors;
using TouchScript.Gestures.TransformGestures;
using UnityEngine.EventSystems;

/// <summary>
/// Opens the car tag fullscreen on a short, nearly stationary tap, and closes it on the next tap
/// that lands outside this rect.
/// </summary>
public class PQDoubleClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private RectTransform rectTransform;
    private bool checkClick;
    private Camera m_Camera;
    public CarTagMgr carTagMgr;
    private float checkTime = 0.142f;
    private Vector2 prePos;

    void OnEnable()
    {
        rectTransform = GetComponent<RectTransform>();
        m_Camera = GetComponent<Image>().canvas.worldCamera;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        checkClick = true;
        // Overwrites the field initializer, so the age check in OnPointerUp always measures from
        // the last press.
        checkTime = Time.time;
        prePos = eventData.position;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (checkClick)
        {
            Vector2 posDiff = eventData.position - prePos;
            // A tap counts only if released within 1 second and moved at most 10 pixels on each
            // axis, and only while no car tag is already fullscreen.
            if (Time.time - checkTime < 1 && Mathf.Abs(posDiff.x) <= 10 && Mathf.Abs(posDiff.y) <= 10 && carTagMgr && !CarTagMgr.isfullscreen)
            {
                // Subscribed only after a tap opens fullscreen and removed when an outside tap
                // closes it or this rect is destroyed, so each opening gets one close listener.
                TouchClickedMeHandler.clickMeEvent += HandleClickMeEvent;
                carTagMgr.FullScreen();
            }
        }
        checkClick = false;
    }

    void HandleClickMeEvent(Vector2 pos)
    {
        // Taps inside this rect are ignored and leave the listener attached; the point is tested
        // against the car tag camera, not the canvas camera.
        if (carTagMgr && !RectTransformUtility.RectangleContainsScreenPoint(rectTransform, pos, carTagMgr.carTagCarmara))
        {
            // Unsubscribes only when it exits, so an outside tap during the exit animation leaves
            // the listener for a later tap.
            if (CarTagMgr.isfullscreen && carTagMgr.hasCarEffect && !carTagMgr.carAnimationPlayed)
            {
                TouchClickedMeHandler.clickMeEvent -= HandleClickMeEvent;
                carTagMgr.ExitFullScreen();
            }
        }
    }

    void OnDestroy()
    {
        TouchClickedMeHandler.clickMeEvent -= HandleClickMeEvent;
    }
}
