/*
 * Shows an exit confirmation tip. The exit button opens it, and the static showExitNum, which all
 * instances share, counts each time it goes from hidden to shown. Yes hides the tip and calls
 * HideHockey, while No only hides it.
 */
using UnityEngine;
using UnityEngine.UI;
public class ExitHockeyGameBtn : MonoBehaviour
{
    public RectTransform tip;

    public static int showExitNum = 0;

    // Use this for initialization
    void Start()
    {
        tip.gameObject.SetActive(false);
    }

    public void OnExitBtnClick()
    {
        if (tip)
        {
            if (!tip.gameObject.activeSelf)
            {
                tip.gameObject.SetActive(true);
                showExitNum += 1;
            }
        }

    }

    public void OnYesBtnClick()
    {
        if (tip)
        {
            if (tip.gameObject.activeSelf)
            {
                tip.gameObject.SetActive(false);
            }
        }
        ResourceMgr._Instance.HideHockey();

    }

    public void OnNoBtnClick()
    {
        if (tip)
        {
            if (tip.gameObject.activeSelf)
            {
                tip.gameObject.SetActive(false);
            }
        }
    }


}
