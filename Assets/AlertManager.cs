/*
 * Shows notices on a shared top canvas. Weak notices are queued so only the head is on screen at a
 * time. CreateOneAlert creates one only when the queue was empty, and PlayInFinshed, called with a
 * notice's rect once its play-in ends, dequeues it, records the rect and creates the next.
 * Strengthened notices are created at once, placed beside their anchor and kept inside the screen.
 * The kind with a button is limited to one at a time by a flag that SynDestroyStrengthNotice
 * clears.
 */
using LordeTra;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class AlertManager : SingletonClass<AlertManager>
{
    //弱的Notice
    public Queue<NoticeInfo> m_showNotices = new Queue<NoticeInfo>();


    private Canvas topCanvas;

    



    /// <summary>
    /// Rects of weak notices whose play-in finished; entries are never removed here, so destroyed
    /// ones remain and AdjustContainer skips them through Unity's null check.
    /// </summary>
    private List<RectTransform> m_rectContainer = new List<RectTransform>(); 

    public List< RectTransform> rectTransforms
    {
        get
        {
            return m_rectContainer;
        }

    }

    public Canvas TopCanvas
    {
        get
        {
            // Fetched on first access and again whenever the cached canvas has been destroyed,
            // since Unity's == null is true for destroyed objects.
            if (topCanvas == null)
            topCanvas = OceanMainCamera._instace.noticeCanvas;
            return topCanvas;
        }

    }
    private bool isShowInteractorNotice;

    public bool IsShowInteractorNotice
    {
        get
        {
            return isShowInteractorNotice;
        }
    }
    #region 对外的接口
    /// <summary>
    /// 创建一条公告
    /// </summary>
    /// <param name="notice">公告信息</param>
    public void CreateOneAlert(NoticeInfo notice)
    {
        if (notice == null)
        {
            return;
        }

        // Activated before any notice is instantiated under it, because children of an inactive
        // canvas stay inactive in the hierarchy.
        if (!TopCanvas.gameObject.activeSelf)
        {
            TopCanvas.gameObject.SetActive(true);
        }
        switch (notice.alertType)
        {
            case AlertType.Weak:

                // The notice is created now only if nothing is queued; otherwise PlayInFinshed
                // creates it later. Enqueuing in both cases keeps the shown notice at the head.
                if (m_showNotices.Count == 0)
                {
                    CreateWeakAlert(notice.anchor, notice.title, notice.content);
                    // Each time a new weak notice appears, every recorded earlier one gets
                    // AdjustDestoryTime(0.2f).
                    AdjustContainer();
                }
                m_showNotices.Enqueue(notice);
                break;
            case AlertType.Strengthen_No_Btn:

                CreateStrengthenAlertNoBtn(notice.anchor, notice.title, notice.content);

                break;

            case AlertType.Strengthen_With_Btn:
                CreateStrengAlertWithBtn(notice.anchor,notice.title,notice.content);
                break;
            default:
                break;
        }
    }
    #endregion

    public enum AlertType
    {
        /// <summary>
        /// 强提示 无btn
        /// </summary>
        Strengthen_No_Btn=1,
        /// <summary>
        /// 强提示 有btn
        /// </summary>
        Strengthen_With_Btn=2,
        /// <summary>
        /// 弱提示 默认出现自动消失
        /// </summary>
        Weak=3,

        /// <summary>
        /// Takes the value 4, after Weak = 3; CreateOneAlert ignores it through the default branch.
        /// </summary>
        None

    }
    /// <summary>
    /// 公告信息记录
    /// </summary>
    public class NoticeInfo
    {
        public AlertType alertType;
        public string title;
        public string content;
        public RectTransform anchor;
        public NoticeInfo(AlertType alertType, string title, string content, RectTransform anchor)
        {
            this.alertType = alertType;
            this.title = title;
            this.content = content;
            this.anchor = anchor;
        }
    }

    #region

    private void CreateWeakAlert(RectTransform anchor, string title, string content)
    {
        // Loaded from Resources on every call; if the prefab is missing, nothing is created.
        GameObject weakPrefab = Resources.Load<GameObject>("Prefabs/WeakAlertPrefab");
        if (weakPrefab)
        {
            GameObject weakObject = GameObject.Instantiate(weakPrefab, TopCanvas.transform as RectTransform);
            RectTransform weakRect = weakObject.GetComponent<RectTransform>();
            weakRect.anchoredPosition = new Vector2(240, 400);
            WeakNotice weakNotice = weakObject.GetComponent<WeakNotice>();
            weakNotice.m_title = title;
            weakNotice.m_showNotice = content;
        }
    }

    /// <summary>
    /// 播入动画结束
    /// </summary>
    /// <param name="rectTransform"></param>
    public void PlayInFinshed(RectTransform rectTransform)
    {
        // Removes the head, which is the notice that just played in; calling this with an empty
        // queue throws InvalidOperationException.
        m_showNotices.Dequeue();





        m_rectContainer.Add(rectTransform);

        if (m_showNotices.Count > 0)
        {
            // Peek rather than Dequeue keeps the next notice at the head while it plays in,
            // preserving the head-is-showing rule.
            NoticeInfo info = m_showNotices.Peek();
            CreateWeakAlert(info.anchor, info.title, info.content);
            AdjustContainer();
        }

    }
    /// <summary>
    /// 调整所有显示的公告的销毁的时间
    /// </summary>
    public void AdjustContainer()
    {
        for (int i = 0; i < m_rectContainer.Count; i++)
        {
            RectTransform rect = m_rectContainer[i];

            if (rect)
            {
                // Assumes each recorded rect carries a WeakNotice; destroyed rects fail the check
                // above and are skipped.
                rect.GetComponent<WeakNotice>().AdjustDestoryTime(0.2f);
            }
        }
    }


    private void CreateStrengthenAlertNoBtn(RectTransform anchor, string title, string content)
    {
        // Without an anchor, no position can be computed, so nothing is shown.
        if (anchor == null)
        {
            return;
        }
        GameObject strengthPrefab = Resources.Load<GameObject>("Prefabs/StrengthAlertNoButtonPrefab");

        if (strengthPrefab)
        {
            GameObject noticeObject = GameObject.Instantiate(strengthPrefab, TopCanvas.transform as RectTransform);
            RectTransform noticeRect = noticeObject.GetComponent<RectTransform>();
            Vector2 rawPos;
            noticeRect.anchoredPosition = GetRightPosForStrengthBtn(anchor, noticeRect, out rawPos);
            StrengthenNotice notice = noticeObject.GetComponent<StrengthenNotice>();
            notice.m_title = title;
            notice.m_showNotice = content;
            notice.type = AlertType.Strengthen_No_Btn;
            // rawPos is the anchor's screen point before clamping and offset; it is handed on
            // together with the anchor.
            notice.OnSettingTextFinished(anchor, rawPos);


        }

    }
    /// <summary>
    /// 获取合适的meiti 氛围位置
    /// </summary>
    /// <param name="anchor"></param>
    /// <param name="rectTransform"></param>
    /// <returns></returns>
    private Vector2 GetRightPosForStrengthBtn(RectTransform anchor, RectTransform rectTransform, out Vector2 rawPos)
    {
        Vector2 pos = Vector2.zero;
        Canvas canvas = GetRenderCanvas(anchor);
        // For camera or world canvases, the anchor's world position is projected through the main
        // camera. For overlay canvases, it is converted into the canvas's local space and shifted
        // by half the canvas size, so the origin becomes the bottom-left corner.
        if (canvas.renderMode != RenderMode.ScreenSpaceOverlay)
        {
            rawPos = Camera.main.WorldToScreenPoint(anchor.position);

        }
        else
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, anchor.position, canvas.worldCamera, out rawPos);
            rawPos += (canvas.transform as RectTransform).sizeDelta / 2;
        }

        // The screen point is mapped into TopCanvas space and shifted by half its size in the same
        // way, so pos is measured from the bottom-left, matching the Screen checks below.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(TopCanvas.transform as RectTransform, rawPos, TopCanvas.worldCamera, out pos);
        pos += (TopCanvas.transform as RectTransform).sizeDelta / 2;
        // Keeps a 10-unit side margin. Example: with Screen.width 1920 and a notice 400 wide,
        // pos.x 1800 gives a right edge of 2000, which exceeds 1910, so x becomes 1710.
        if (pos.x + rectTransform.sizeDelta.x / 2 > Screen.width - 10)
        {
            pos.x = Screen.width - 10 - rectTransform.sizeDelta.x / 2;
        }
        else if (pos.x - rectTransform.sizeDelta.x / 2 < 10)
        {
            pos.x = rectTransform.sizeDelta.x / 2 + 10;
        }

        // The notice goes above the anchor, separated by half of each height plus 18; anchor
        // height 60 and notice height 100 give an offset of 98. If the top would pass
        // Screen.height - 10, subtracting twice the offset puts it the same distance below.
        float offset = anchor.sizeDelta.y / 2 + rectTransform.sizeDelta.y / 2 + 18;
        pos.y += offset;
        if (pos.y + rectTransform.sizeDelta.y / 2 > Screen.height - 10)
        {
            pos.y -= offset * 2;
        }
        return pos;
    }
    /// <summary>
    /// 获取渲染的canvas
    /// </summary>
    /// <param name="rectTransform"></param>
    /// <returns></returns>
    Canvas GetRenderCanvas(RectTransform rectTransform)
    {
        // Results run from the anchor upward, so the last element is the outermost canvas, whose
        // render mode governs the conversion.
        var comps = rectTransform.GetComponentsInParent<Canvas>();
        if (comps.Length > 0)
        {
            return comps[comps.Length - 1];
        }
        else
        {
            return null;
        }
    }
    private void CreateStrengAlertWithBtn(RectTransform anchor, string title, string content)
    {
        // While a button notice is shown, further requests are dropped, not queued.
        if (isShowInteractorNotice)
        {
            return;
        }
        if (anchor == null)
        {
            return;
        }

        GameObject strengthPrefab = Resources.Load<GameObject>("Prefabs/StrengthAlertWithButtonPrefab");

        if (strengthPrefab)
        {
            GameObject noticeObject = GameObject.Instantiate(strengthPrefab, TopCanvas.transform as RectTransform);
            RectTransform noticeRect = noticeObject.GetComponent<RectTransform>();
            Vector2 rawPos;
            noticeRect.anchoredPosition = GetRightPosForStrengthBtn(anchor, noticeRect,out rawPos);
            StrengthenNotice notice = noticeObject.GetComponent<StrengthenNotice>();
            notice.m_title = title;
            notice.m_showNotice = content;
            notice.type = AlertType.Strengthen_With_Btn;


            notice.OnSettingTextFinished(anchor, rawPos);
            // Set only after a successful instantiate, so a missing prefab does not block later
            // requests.
            isShowInteractorNotice = true;
        }
    }

    /// <summary>
    /// Only clears the one-at-a-time lock; it destroys no object itself.
    /// </summary>
    public void SynDestroyStrengthNotice()
    {
        if (isShowInteractorNotice)
        {
            isShowInteractorNotice = false;
        }
    }
    #endregion
}
