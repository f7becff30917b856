/*
 * Sets up the timeline screen: TimelineMgr builds the event nodes into the scroll content, the
 * content is widened past the last node, and the title and the background-cycling callback are
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timelime : MonoBehaviour
{
    public Text m_timeLineTitle;
    public RectTransform m_contentRect;
    public ScrollRect m_scrollRect;
    public Sprite[] m_bgSprites;
    public Image m_BackgroundImage;
    public RectTransform xiXianImage;

   int curBackIndex;
    void Start()
    {
        m_scrollRect.onValueChanged.AddListener(ScrollRectChanged);
        TimelineMgr._Instance.InitPrefab(m_contentRect);
        Vector2 newSizeDelta = m_contentRect.sizeDelta;
        // Must follow InitPrefab, which advances the final position; with the last node at 1700,
        // the content becomes 1940 wide.
        newSizeDelta.x = TimelineMgr._Instance.GetFinalPos() + TimelineMgr._Instance.ContentDis;
        m_contentRect.sizeDelta = newSizeDelta;
        m_timeLineTitle.text = TimelineMgr._Instance.m_timelineTitle;
        TimelineMgr._Instance.RegisterCallback(ChangeBackImage);
    }

    void ChangeBackImage()
    {
        // Steps through m_bgSprites and wraps to 0; with three sprites the order is 1, 2, 0. The
        // array needs at least one sprite.
        curBackIndex ++;
        if(curBackIndex == m_bgSprites.Length)
        {
            curBackIndex = 0;
        }
        m_BackgroundImage.sprite = m_bgSprites[curBackIndex];
    }

    public void ScrollRectChanged(Vector2 data)
    {

    }

    void OnDisable()
    {
        m_scrollRect.onValueChanged.RemoveListener(ScrollRectChanged);
    }
}
