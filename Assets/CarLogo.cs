/*
 * Slides a UI logo along x to distance*dir from the anchor origin over one second with iTween, and
 * fades its colour to opaque white. SetAlpahZero clears the alpha beforehand so that the fade is
 * visible.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CarLogo : MonoBehaviour
{
    public RectTransform rt;
    public Image sr;
    Vector2 targetPos;

    public void PlayAnim(float distance,float time,float dir)
    {
        targetPos = Vector2.zero;
        targetPos.x += distance * dir;
        // iTween calls TweenValue by name on each update, so renaming that method stops the
        // movement.
        iTween.ValueTo(gameObject, iTween.Hash("from", rt.anchoredPosition, "to", targetPos, "time", 1f, "easeType", iTween.EaseType.easeOutExpo,"onupdatetarget",gameObject,"onupdate","TweenValue"));
        iTween.ColorTo(gameObject, new Color(1, 1, 1, 1f), 1);
    }

    void TweenValue(Vector2 position)
    {
        rt.anchoredPosition = position;
    }

    public void SetAlpahZero()
    {
        sr.color = new Color(1, 1, 1, 0);
    }
}
