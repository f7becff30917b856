/*
 * A clickable Selectable that raises onClick on a left click or a submit event, but only while it
 * is active and interactable. On pointer down it moves the EventSystem selection to itself and
 * logs the change. A submit also shows the Pressed state for the colour fade time, then returns to
 * the current state.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class TestButton : UnityEngine.UI.Selectable, IPointerClickHandler, ISubmitHandler
{
    //Function definition for a button click event
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {}
    
    //Event delegates triggered on click
    [FormerlySerializedAs("onClick")]
    [SerializeField]
    private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
    
    protected TestButton()
    {}
    
    public ButtonClickedEvent onClick
    {
        get { return m_OnClick; }
        set { m_OnClick = value; }
    }

    private void Press()
    {
        if (!IsActive() || !IsInteractable())
            return;

        m_OnClick.Invoke();
    }

    /// <summary>
    /// The base method is not called, so on pointer down only the selection change below happens.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        if (IsInteractable())
        {
            if(navigation.mode != Navigation.Mode.None)
            {
                Debug.Log("改变selectGameObject! currentSelectGameObject:  " + EventSystem.current.currentSelectedGameObject);
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
                Debug.Log("currentSelectGameObject:  " + EventSystem.current.currentSelectedGameObject);
            }
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        Press();
    }

    public virtual void OnSubmit(BaseEventData eventData)
    {
        Press();

        // if we get set disabled during the press
        // don't run the coroutine.
        if (!IsActive() || !IsInteractable())
            return;

        DoStateTransition(SelectionState.Pressed, false);
        StartCoroutine(OnFinishSubmit());
    }
    
    private IEnumerator OnFinishSubmit()
    {
        var fadeTime = colors.fadeDuration;
        var elapsedTime = 0f;

        // Unscaled time lets the wait finish even when Time.timeScale is 0; with a 0.1-second fade
        // at 60 fps it lasts about six frames.
        while (elapsedTime < fadeTime)
        {
            elapsedTime += Time.unscaledDeltaTime;
            yield return null;
        }

        // currentSelectionState is read after the wait, so any change of state during the fade is
        // respected.
        DoStateTransition(currentSelectionState, false);
    }
}
