/*
 * Grows a notice panel to fit its message and removes it later. Setting m_showNotice writes the
 * text and, for non-empty text, stretches the text box and the whole panel by the shortfall.
 * DelayDestory waits, drops the panel's RectTransform from AlertManager's rectTransforms list,
 * destroys the object and hides the notice canvas once that list is empty.
 */
using System.Collections.Generic;
using LordeTra;
using LordeTra.Phone;
using UnityEngine;
using UnityEngine.UI;

public class Notice : MonoBehaviour
{
    public Text m_Content;
    public Text m_Title;

    public string m_showNotice
    {
        set
        {
            m_Content.text = value;
            if (!string.IsNullOrEmpty(value))
            {
                CheckTextArea();
            }
        }
        get { return m_Content.text; }
    }
    private RectTransform rectTransform;
    /// <summary>
    /// Fetched with GetComponent on first access and cached after that.
    /// </summary>
    public RectTransform m_RectTransform
    {
        get
        {
            if (rectTransform == null)
            {
                rectTransform=GetComponent<RectTransform>();
            }
            return rectTransform;
        }
    }

    /// <summary>
    /// 内容自适应
    /// </summary>
    private void CheckTextArea()
    {
        //checked height
        float height = m_Content.rectTransform.sizeDelta.y;
        // This is negative when the text needs more room than its box has. Example: a box 100 high
        // with a preferred height of 140 gives -40, so the text box becomes 140, the panel grows
        // by 40 and the text moves down 20, half the growth. At exactly 0 the sizes are rewritten
        // with no net change.
        float delHeight = height - m_Content.preferredHeight;

        if (delHeight > 0) //原本高度足够
        {
            return;
        }
        else//需要调整高度
        {
            m_Content.rectTransform.sizeDelta = new Vector2(m_Content.rectTransform.sizeDelta.x, m_Content.preferredHeight);
            //计算需要改变的Text高度值
            float absHeight = Mathf.Abs(delHeight);

            //调整总体高度
            m_RectTransform.sizeDelta = new Vector2(m_RectTransform.sizeDelta.x, m_RectTransform.sizeDelta.y + absHeight);

            //调整text位置
            m_Content.rectTransform.anchoredPosition = new Vector2(m_Content.rectTransform.anchoredPosition.x,
                m_Content.rectTransform.anchoredPosition.y - absHeight / 2.0f);
        }
    }

    public virtual void OnSettingTextFinished(RectTransform anchor, Vector2 rawPos)
    {

    }

    public string m_title
    {
        set
        {
            m_Title.text = value;
        }
    }

    public System.Collections.IEnumerator DelayDestory(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // The removal comes before the count check, so the last notice to leave is the one that
        // hides the canvas.
        AlertManager._Instance.rectTransforms.Remove(m_RectTransform);
        DestroyImmediate(gameObject);
        if (AlertManager._Instance.rectTransforms.Count == 0)
        {
            OceanMainCamera._instace.noticeCanvas.gameObject.SetActive(false);
        }
    }

}
