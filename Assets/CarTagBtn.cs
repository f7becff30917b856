/*
 * A car-tag button that switches between its normal and pressed sprites and reports selection to a
 * CarTagMgr. MovePos records the current anchored position and shifts the button 50 units.
 * PlayAnim then tweens it back to that recorded position while fading the image and text in from
 * transparent, so MovePos must run first or the target is zero. Clicks go to OnMouseDown, which
 * tells the manager only when this index differs from its current selection.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CarTagBtn : MonoBehaviour
{
    public Sprite normal, Press;
    Image sr;
    public Text text;

    /// <summary>
    /// The index is set from code, not from the Inspector.
    /// </summary>
    [System.NonSerialized]
    public int index;
    Button m_btn;

    [HideInInspector]
    public CarTagMgr mgr;

    public RectTransform rt;
  
    Vector2 rawPos;

    public void MovePos(float dir)
    {
        rawPos = rt.anchoredPosition;
        // For example, dir -1 moves x from 200 to 150.
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x + 50 * dir, rt.anchoredPosition.y);
    }

    /// <summary>
    /// The listener added in Awake is removed before it is added again, so one click runs
    /// OnMouseDown once.
    /// </summary>
    public void PlayAnim()
    {
        sr = GetComponent<Image>();
        m_btn = GetComponent<Button>();
        m_btn.onClick.RemoveListener(OnMouseDown);
        m_btn.onClick.AddListener(OnMouseDown);

        iTween.ValueTo(gameObject, iTween.Hash("from", rt.anchoredPosition,"to",rawPos,"time",1.17f,"easeType",iTween.EaseType.easeOutExpo,"onupdatetarget",gameObject, "onupdate", "TweenValue"));
        // Alpha is set to 0 and then cross-faded to 1 over 1.17 seconds, which matches the length
        // of the move.
        sr.canvasRenderer.SetAlpha(0);
        text.canvasRenderer.SetAlpha(0);
        TweenAlpha(1);
    }

    void TweenValue(Vector2 position)
    {
        rt.anchoredPosition = position;
    }

    void TweenAlpha(float value)
    {
        sr.CrossFadeAlpha(value, 1.17f, true);
        text.CrossFadeAlpha(value, 1.17f, true);
    }

    void Awake()
    {
        sr = GetComponent<Image>();
        m_btn = GetComponent<Button>();
        m_btn.onClick.AddListener(OnMouseDown);
    }

    void OnMouseDown()
    {
        if (sr)
        {
            sr.sprite = Press;
            text.color = new Color(0, 0.259f, 0.361f);
        }
        else
        {
            // When the image is not yet fetched, this call only fetches the components and adds
            // the listener, and the pressed look is not applied.
            sr = GetComponent<Image>();
            m_btn = GetComponent<Button>();
            m_btn.onClick.AddListener(OnMouseDown);
        }
        if (mgr)
        {
            // Selecting the button that is already selected does not notify the manager again.
            if (mgr.carTagSelectBtn == null || mgr.carTagSelectBtn.index != index)
            {
                mgr.SetSelectBtn(this);
            }
        }
    }
    //设置默认显示
    public void Reset()
    {
        // Does nothing until the image component has been fetched.
        if (sr)
        {
            sr.sprite = normal;
            text.color = new Color(1, 1, 1);
        }
    }

    //手动切换
    public void ManualDown()
    {
        OnMouseDown();
    }
}
