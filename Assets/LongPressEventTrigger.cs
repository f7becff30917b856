/*
 * Sits on the dock beside AppContainerControl and turns a held press into OnLongPress. Presses on
 * the dock itself arrive from the event system; the dock's PQButtons pass theirs on through
 * OnPointerDown and OnPointerUp. A press held for durationThreshold seconds fires once; releasing
 * earlier cancels it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LongPressEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float durationThreshold = 1.0f;

    private AppContainerControl container;
    private bool isPointerDown = false;
    private bool longPressTriggered = false;
    private float timePressStarted;

    void Start()
    {
        container = GetComponent<AppContainerControl>();
    }

    void Update()
    {
        if (isPointerDown && !longPressTriggered && Time.time - timePressStarted >= durationThreshold)
        {
            longPressTriggered = true;
            if (container)
            {
                container.OnLongPress();
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        timePressStarted = Time.time;
        isPointerDown = true;
        longPressTriggered = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPointerDown = false;
    }
}
