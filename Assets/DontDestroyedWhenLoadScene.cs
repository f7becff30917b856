/*
 * Keeps its GameObject across scene loads and runs the tag notice panel: cancel hides the panel
 * and clears notices through DeskTagMgr, and SetNoticeTextInfo puts a count into the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class DontDestroyedWhenLoadScene : MonoBehaviour
{
    static bool Init;
    public RectTransform m_tagNoticeTrans;
    public RectTransform m_tagResParentTrans;
    public Text m_tagNoticeInfoText;
    public Button m_cancelBtn;

    void Start()
    {
        // Only the first instance is kept across scene loads.
        if (!Init)
        {
            DontDestroyOnLoad(this.gameObject);
        }
        Init = true;
    }

    public void HandleCancelBtnClick() {
        m_tagNoticeTrans.gameObject.SetActive(false);
        DeskTagMgr._Instance.DeleteAllNotice();
    }

    public void SetNoticeTextInfo(int num) {
        m_tagNoticeInfoText.text = string.Format("请从桌面移除 {0} 个小飞碟",num);
    }
}
