/*
 * A pop-up notice that either waits for its confirm or cancel button or, when it has no buttons,
 * closes after 1.5 seconds or on a touch outside it. Once its text is set, it positions its arrow
 * at the anchor point and flips the arrow to the top when that point lies below rawPos. The alert
 * type must be set before OnSettingTextFinished runs, because it decides which listeners are
 * wired. OnDestroy removes the same listeners and notifies AlertManager.
 */
using UnityEngine;
using UnityEngine.UI;
using LordeTra;

public class StrengthenNotice : Notice
{
    public RectTransform m_arrowImage;
    public Button m_confimBtn;
    public Button m_cancelBtn;

    AlertManager.AlertType alertType;
    public AlertManager.AlertType type
    {
        set
        {
            if(alertType != value)
            {
                alertType = value;
            }
        }
    }


    public override void OnSettingTextFinished(RectTransform anchor, Vector2 rawPos)
    {
        //如果有按钮，就开启常时间显示
        if (alertType == AlertManager.AlertType.Strengthen_With_Btn)
        {
            if(m_confimBtn)
            {
                m_confimBtn.onClick.AddListener(HandleConfirmBtnClick);
            }
            if(m_cancelBtn)
            {
                m_cancelBtn.onClick.AddListener(HandleCancelBtnClick);
            }
        }
        else if (alertType == AlertManager.AlertType.Strengthen_No_Btn)
        {
            StartCoroutine(DelayDestory(1.5f));//一般提示1.5秒
        }

        if(m_arrowImage)
        {
            Vector2 localpoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(AlertManager._Instance.TopCanvas.transform as RectTransform,
                m_arrowImage.position, AlertManager._Instance.TopCanvas.worldCamera, out localpoint);
            // With a centre pivot, a point in the middle of a 1920x1080 top canvas comes back as
            // (0,0) and becomes (960,540).
            localpoint += (AlertManager._Instance.TopCanvas.transform as RectTransform).sizeDelta / 2;   //localpoint左下可以设为原点，现在设置中心点为原点

            var arrowAnchorPos = m_arrowImage.anchoredPosition;
            arrowAnchorPos.x -= localpoint.x - rawPos.x;//本对象的Canvas相对于AlertManager的Canvas的偏移，//自身canvas的偏移，再加上父节点anchor相对于自身canvas的偏移，正好就是箭头在对象自身canvase下的偏移

            // When the arrow's point is below rawPos, the arrow is mirrored vertically and moved
            // above the notice: for a 200-high notice and a 40-high arrow its y becomes 220.
            if(localpoint.y < rawPos.y)
            {
                m_arrowImage.localScale = new Vector3(1, -1, 1);
                arrowAnchorPos.y = m_RectTransform.sizeDelta.y + m_arrowImage.sizeDelta.y / 2;
            }

            m_arrowImage.anchoredPosition = arrowAnchorPos;

        }
    }

    private void HandleConfirmBtnClick()
    {
        Destroy(gameObject);
    }

    private void HandleCancelBtnClick()
    {
        Destroy(gameObject);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (alertType == AlertManager.AlertType.Strengthen_No_Btn)
        {
            if (Input.touchCount > 0)
            {
                //如果点击宣传框以外的区域，就即时销毁宣传信息
                if (!RectTransformUtility.RectangleContainsScreenPoint(m_RectTransform, Input.mousePosition))
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Only the button variant notifies AlertManager, matching the listeners added in
        // OnSettingTextFinished.
        if (alertType == AlertManager.AlertType.Strengthen_With_Btn)
        {
            if(m_confimBtn)
            {
                m_confimBtn.onClick.RemoveListener(HandleConfirmBtnClick);
            }
            if(m_cancelBtn)
            {
                m_cancelBtn.onClick.RemoveListener(HandleCancelBtnClick);
            }

            AlertManager._Instance.SynDestroyStrengthNotice();
        }
    }
}
