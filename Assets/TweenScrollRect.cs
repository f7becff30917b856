/*
 * Pages the car tag gallery: it sits on the gallery's ScrollRect, whose content holds one item per
 * resource side by side. When a drag is let go, the content slides to the nearest item over
 * m_TweenTime seconds; when it lands on another item than the one it started from, CarTagMgr
 * highlights that item's label and plays its video. A new press or StopAllTween stops the slide
 * where it is.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TweenScrollRect : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float m_TweenTime = 0.2f;

    private ScrollRect m_ScrollRect;
    private bool m_isTweening = false;
    private float m_tweenStartTime;
    private float m_fromPos;
    private float m_toPos;
    private int m_startIndex;
    private int m_targetIndex;

    void Awake()
    {
        m_ScrollRect = GetComponent<ScrollRect>();
    }

    void Update()
    {
        if (!m_isTweening)
        {
            return;
        }
        float t = Mathf.Clamp01((Time.time - m_tweenStartTime) / m_TweenTime);
        m_ScrollRect.horizontalNormalizedPosition = m_fromPos + (m_toPos - m_fromPos) * t;
        if (t >= 1)
        {
            m_isTweening = false;
            if (m_targetIndex != m_startIndex && CarTagMgr.me)
            {
                CarTagMgr.me.UpdateCarTagLabel(m_targetIndex);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        StopAllTween();
        m_startIndex = GetNearestIndex();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        int count = m_ScrollRect.content.childCount;
        if (count <= 1)
        {
            return;
        }
        // The slide replaces the ScrollRect's own inertia.
        m_ScrollRect.StopMovement();
        m_targetIndex = GetNearestIndex();
        m_fromPos = m_ScrollRect.horizontalNormalizedPosition;
        m_toPos = m_targetIndex * 1f / (count - 1);
        m_tweenStartTime = Time.time;
        m_isTweening = true;
    }

    public void StopAllTween()
    {
        m_isTweening = false;
    }

    /// <summary>
    /// Items are equally wide, so item i rests at normalized position i / (count - 1).
    /// </summary>
    private int GetNearestIndex()
    {
        int count = m_ScrollRect.content.childCount;
        if (count <= 1)
        {
            return 0;
        }
        return Mathf.Clamp(Mathf.RoundToInt(m_ScrollRect.horizontalNormalizedPosition * (count - 1)), 0, count - 1);
    }
}
