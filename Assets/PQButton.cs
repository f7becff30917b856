/*
 * A Unity UI Button that shares its presses with a long-press handler. Pointer down and up go to
 * the base Button first and then to longPressContainer's LongPressTrigger. Clicks are dropped
 * while the container reports isOpendOtherApp, and without a container it acts as a plain Button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PQButton : Button
{
    public AppContainerControl longPressContainer;

    public override void OnPointerClick(PointerEventData eventData)
    {
        if(longPressContainer == null)
        {
            base.OnPointerClick(eventData);
            return;
        }
        if (longPressContainer.isOpendOtherApp)
        {
            return;
        }
        base.OnPointerClick(eventData);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if (longPressContainer != null) longPressContainer.LongPressTrigger.OnPointerDown(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        if (longPressContainer != null) longPressContainer.LongPressTrigger.OnPointerUp(eventData);
    }

    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
    {
    }
}
