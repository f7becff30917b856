/*
 * Turns a horizontal swipe into a page turn on book. HandleAddTouch records each new touch; when
 * that touch lifts after moving more than 25 units in x, the swipe's direction picks PrevPage or
 * NextPage.
 */
using System;
using UnityEngine;
using LordeTra;
public class GestureRecognizer : MonoBehaviour
{
    public MegaBookBuilder book;
    PQTouch touchStart;

    void Start()
    {
        InputManager._Instance.TouchesAdded += new EventHandler<PQTouchEventArgs>(HandleAddTouch);
        InputManager._Instance.TouchesRemoved += new EventHandler<PQTouchEventArgs>(HandleRemoveTouch);
    }

    void OnDestroy()
    {
        InputManager._Instance.TouchesAdded -= new EventHandler<PQTouchEventArgs>(HandleAddTouch);
        InputManager._Instance.TouchesRemoved -= new EventHandler<PQTouchEventArgs>(HandleRemoveTouch);
    }

    void HandleRemoveTouch(object sender, PQTouchEventArgs e)
    {
        // Only the most recently added touch is tracked, so lifting an earlier finger does
        // nothing.
        if (e.touch.id != touchStart.id)
        {
            return;
        }
        float start_x = touchStart.position.x;
        // Example: start x 100, end 130 gives offset 30, so the swipe counts.
        var offset = Math.Abs(start_x - e.touch.position.x);
        if (offset > 25)
        {
            // A turnspd of 0.4 rounds to 0 and lets the swipe through.
            if (Mathf.RoundToInt (book.turnspd) != 0) { return; }
            if (left(touchStart.position, e.touch.position))
            {
                book.PrevPage();
            }
            else
            {
                book.NextPage();
            }
        }
    }

    void HandleAddTouch(object sender, PQTouchEventArgs e)
    {
        touchStart = e.touch;
    }

    bool left(Vector2 v1, Vector2 v2)
    {
        if (v1.x < v2.x)  //如果左向右画，翻上一页
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
