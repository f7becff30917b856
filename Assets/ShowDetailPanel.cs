/*
 * Shows one sprite at a time from m_AllSprite in m_detailImg and pages through them by the
 * previous and next buttons or a quick horizontal swipe. A double tap shows the caption block
 * m_showInfoParent, and a single still tap hides it. Touches arrive as InputManager events, and a
 * press outside the image destroys the panel. cur_index is the page position shared by the
 * buttons, the swipes and UpdateBtnStatus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using LordeTra;
public class ShowDetailPanel : MonoBehaviour
{
    [Header("组件性质")]
    public Image m_detailImg;
    public Text m_time;
    public Text m_briefText;
    public Text m_desText;
    public Text m_PageInfoText;
    public Button m_beforeBtn, m_nextBtn;
    public RectTransform m_showInfoParent;

    RectTransform rectTransform;
    [System.NonSerialized()]
    public List<Sprite> m_AllSprite;
    PQTouch touchStart;
    float touchStartTime, touchEndTime;
    /// <summary>
    /// Seconds CheckClick waits while counting taps; two or more taps inside it count as a double
    /// tap.
    /// </summary>
    public float checkTime = 0.0245f;
    public float checkDragTime = 0.064f;
    /// <summary>
    /// Horizontal pixels a swipe must exceed; a single tap that moved less than this hides the
    /// captions.
    /// </summary>
    public float checkDragValue = 100f;
    [System.NonSerialized()]
    public int cur_index;
    /// <summary>
    /// Taps counted during the current CheckClick window; checkClick is true while that coroutine
    /// waits, so only one runs at a time.
    /// </summary>
    int clickNum;
    bool checkClick;
    // Use this for initialization;
    void Start()
    {        
        cur_index = 0;
        
        rectTransform = m_detailImg.GetComponent<RectTransform>();
        m_showInfoParent.gameObject.SetActive(true);
        m_beforeBtn.onClick.AddListener(HandleMoveBefore);
        m_nextBtn.onClick.AddListener(HandleMoveNext);
        // Reads m_AllSprite.Count, so the list must be assigned before the first frame.
        m_PageInfoText.text = string.Format("{0}/{1}",1, m_AllSprite.Count);
        // Removed in OnDestroy; otherwise InputManager would keep calling into a destroyed panel.
        InputManager._Instance.TouchesAdded += HandleAddTouch;
        InputManager._Instance.TouchesRemoved += HandleRemoveTouch;
    }

    void HandleMoveBefore()
    {
        // At the first page, or with no list, the image shakes sideways for half a second instead
        // of paging.
        if (m_AllSprite == null|| cur_index <= 0)
        {
            iTween.ShakePosition(m_detailImg.gameObject, new Vector3(1,0,0), 0.5f);
            return;
        }
        cur_index--;
        m_detailImg.sprite = m_AllSprite[cur_index];
        m_PageInfoText.text = string.Format("{0}/{1}", cur_index+1, m_AllSprite.Count);
        UpdateBtnStatus();
    }
    void HandleMoveNext()
    {
        if (m_AllSprite == null|| cur_index >= m_AllSprite.Count-1)
        {
            iTween.ShakePosition(m_detailImg.gameObject, new Vector3(1, 0, 0), 0.5f);
            return;
        }
        cur_index++;
        m_detailImg.sprite = m_AllSprite[cur_index];
        m_PageInfoText.text = string.Format("{0}/{1}", cur_index + 1, m_AllSprite.Count);
        UpdateBtnStatus();
    }
    /// <summary>
    /// Shows only the buttons that can move: with one sprite neither; with 3 sprites, index 0 shows
    /// next, 1 shows both, 2 shows previous.
    /// </summary>
    public void UpdateBtnStatus()
    {
        if (m_AllSprite.Count == 1)
        {
            if (m_beforeBtn.gameObject.activeSelf)
            {
                m_beforeBtn.gameObject.SetActive(false);
            }
            if (m_nextBtn.gameObject.activeSelf)
            {
                m_nextBtn.gameObject.SetActive(false);
            }
            return;
        }
        if (cur_index == 0)
        {
            if (m_beforeBtn.gameObject.activeSelf)
            {
                m_beforeBtn.gameObject.SetActive(false);
            }
            if (!m_nextBtn.gameObject.activeSelf)
            {
                m_nextBtn.gameObject.SetActive(true);
            }
        }
        else if (cur_index >= m_AllSprite.Count - 1)
        {
            if (!m_beforeBtn.gameObject.activeSelf)
            {
                m_beforeBtn.gameObject.SetActive(true);
            }
            if (m_nextBtn.gameObject.activeSelf)
            {
                m_nextBtn.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!m_beforeBtn.gameObject.activeSelf)
            {
                m_beforeBtn.gameObject.SetActive(true);
            }
            if (!m_nextBtn.gameObject.activeSelf)
            {
                m_nextBtn.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Records the press for swipe timing, closes on an outside press, and otherwise counts a
    /// one-finger tap, opening a tap window if none is open.
    /// </summary>
    void HandleAddTouch(object sender, PQTouchEventArgs e)
    {
        touchStart = e.touch;

        //开始了计时
        touchStartTime = Time.realtimeSinceStartup;

        //如果是外面的点击 那么直接关闭 这个页面了
        if(!RectTransformUtility.RectangleContainsScreenPoint(rectTransform, e.touch.position, Camera.main))
        {
            // DestroyImmediate runs OnDestroy at once, unsubscribing these handlers and stopping
            // CheckClick.
            touchStartTime = 0;
            clickNum = 0;
            DestroyImmediate(gameObject);
            return;
        }

        //然后就是点击的处理 这种情况只判断 单指点击
        if (InputManager._Instance.touchCount == 1)
        {
            //一进来就可以判断 为一次点击
            clickNum++;
            if (!checkClick)
            {
                StartCoroutine(CheckClick(e.touch));
            }
        }
    }

    /// <summary>
    /// After checkTime, two or more taps show the captions. Otherwise, with at most one finger
    /// down, the captions hide unless the tracked touch keeps its id and moved at least
    /// checkDragValue sideways. With 100, a 30 px move hides them and a 150 px move keeps them.
    /// </summary>
    IEnumerator CheckClick(PQTouch touch)
    {
        checkClick = true;
        yield return new WaitForSeconds(checkTime);
        if(clickNum >= 2)
        {
            if (!m_showInfoParent.gameObject.activeSelf)
            {
                m_showInfoParent.gameObject.SetActive(true);
            }
        }
        else
        {
            if (InputManager._Instance.touchCount <= 1)
            {
                PQTouch currentTouch = InputManager._Instance.GetTouch(touch.id);
                //然后判断 一段时间内 是否又出现了新的手势 或者 说 只是拖动，
                float dragValue = currentTouch.position.x - touch.position.x;
                if (m_showInfoParent.gameObject.activeSelf)
                {
                    if (currentTouch.id != touch.id || (dragValue > -checkDragValue && dragValue < checkDragValue))
                    {
                        m_showInfoParent.gameObject.SetActive(false);
                    }
                }
            }
        }
        clickNum = 0;
        checkClick = false;
    }
    /// <summary>
    /// Only the touch last pressed counts, and only if released within checkDragTime. With the
    /// defaults, a release 0.05 s after the press and 150 px to the right goes back a page; after
    /// 0.1 s nothing happens.
    /// </summary>
    void HandleRemoveTouch(object sender, PQTouchEventArgs e)
    {
        //判断一次快速按下的 和 离开 的快速的离开 没有时间移动手指超过值

        if (e.touch.id == touchStart.id)
        {
            if(Time.realtimeSinceStartup - touchStartTime <= checkDragTime)
            {
                float dragValueX = e.touch.position.x - touchStart.position.x;
                if(dragValueX > checkDragValue)
                {
                    //向右滑动 向前一张翻动一张
                    HandleMoveBefore();
                }
                else if(dragValueX<-checkDragValue)
                {
                    //向左滑动
                    HandleMoveNext();
                }
                
            }
            
        }
    }

    /// <summary>
    /// 恢复初始设置
    /// </summary>
    private void OnDestroy()
    {

        // Stopping a waiting CheckClick first keeps it from running against a destroyed panel.
        StopAllCoroutines();
        TimelineMgr._Instance.m_isShowDetailPanel = false;
        InputManager._Instance.TouchesAdded -= HandleAddTouch;
        InputManager._Instance.TouchesRemoved -= HandleRemoveTouch;
    }
}
