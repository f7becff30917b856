/*
 * Shows a countdown object, plays its animation, and after 2.56 seconds calls the given callback
 * and then hides itself. playCount acts as a generation number, so only the most recent Play fires
 * its callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarQuitAnimationEvent : MonoBehaviour
{
    public Animator countDownAnimator;

    public Action animationCompleteEvent;

    public SpriteRenderer sr;

    private int playCount = 0;

    public void Play(Action callback)
    {
        if (countDownAnimator)
        {
            gameObject.SetActive(true);
            // The animation starts only if the object is active in the hierarchy, but the callback
            // and the timer are set either way.
            if (gameObject.activeInHierarchy)
            {
                countDownAnimator.Play("CountDownAni", 0, 0);
            }
            animationCompleteEvent = callback;
            playCount++;
            // The delay runs on the camera's coroutine runner, so StopAllCoroutines in Stop does
            // not cancel it; a later Play makes it do nothing.
            OceanMainCamera._instace.ExtCoroutine(PlayCompleteEvent);
        }
    }


    IEnumerator PlayCompleteEvent()
    {
        // If Play runs again during the wait, the counts differ and this earlier wait exits
        // without calling back.
        int count = playCount;
        yield return new WaitForSeconds(2.56f);
        if (count != playCount)
        {
            yield break;
        }

        if (animationCompleteEvent != null)
        {
            animationCompleteEvent();
        }
        Stop();
    }

    public void Stop()
    {
        // When the object is already inactive, Stop does nothing.
        if (gameObject.activeSelf)
        {
            animationCompleteEvent = null;

            StopAllCoroutines();

            sr.sprite = null;

            gameObject.SetActive(false);

        }
    }




}
