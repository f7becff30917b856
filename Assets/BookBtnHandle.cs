/*
 * Handles the book screen's buttons: Back returns to the ocean tag scene, and Open creates a file
 * browser under the top canvas. Start also registers with MegaBookMgr so that the manager can
 * cycle the background sprite, trigger the same open, and show or hide the PDF tip text.
 */
using LordeTra;
using UnityEngine;
using UnityEngine.UI;

public class BookBtnHandle : MonoBehaviour
{
    public Button   Go_Back_Btn,Open_Btn;

    public RectTransform m_TopCanvas;

    public Text     pdfTextTip;

    public Image    m_BackgroundImage;

    public Sprite[] m_bgSprites;

    GameObject m_FileBrowser;

    private int         curBackIndex;

    /// <summary>
    /// Listeners are added here and removed in OnDestroy, so they stay while the object is hidden
    /// and shown again.
    /// </summary>
    void Start()
    {
        Go_Back_Btn.onClick.AddListener(HandleBack);
        Open_Btn.onClick.AddListener(HandleOpen);

        MegaBookMgr._Instance.RegisterCallBack(ChangeBackImage,HandleOpen);
        MegaBookMgr._Instance.RegisterPdfCallback(ChangePdfEnable);

        // The tip stays hidden until the manager's PDF callback turns it on.
        pdfTextTip.enabled = false;

    }

    void ChangePdfEnable(bool state)
    {
        pdfTextTip.enabled = state;
    }
    void ChangeBackImage()
    {
        // The index starts at 0 and wraps, so with three sprites the calls show indices 1, 2, 0, 1
        // and so on.
        curBackIndex++;
        if (curBackIndex == m_bgSprites.Length)
        {
            curBackIndex = 0;
        }
        m_BackgroundImage.sprite = m_bgSprites[curBackIndex];
    }
    void HandleBack()
    {
      DeskTagMgr._Instance.LoadSceneByTag(DeskTagMgr.TagType.OceanTag,false);
    }

    void HandleOpen()
    {
        // Does nothing while the manager's open flag is set, so repeated presses do not stack
        // browsers.
        if (MegaBookMgr._Instance.m_isOpenFileBrowser)
        {
            return;
        }
        if (m_FileBrowser == null)
        {
            // The prefab is loaded on the first open and cached after that.
            m_FileBrowser = Resources.Load("Prefabs/FileBrowser") as GameObject;
        }
        // Each AppContainerControl in the scene has its transform and status reset before the
        // browser appears.
        var appControls = FindObjectsOfType<AppContainerControl>();
        for (int i = 0; i < appControls.Length; i++)
        {
            appControls[i].ResetAppTrans();
            appControls[i].ResetAppStatus();
        }
        Instantiate(m_FileBrowser,m_TopCanvas);
    }

    void Update()
    {
    }

    private void OnDestroy()
    {
        Go_Back_Btn.onClick.RemoveListener(HandleBack);
        Open_Btn.onClick.RemoveListener(HandleOpen);
    }
}
