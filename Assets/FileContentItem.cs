/*
 * Shows one file-list entry. A click is ignored when no callback is set or the entry is a JPG;
 * otherwise the selection image is turned on and the item is passed to callBack. Nothing here
 * turns the selection image off again. The click listener is added in Start and removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class FileContentItem : MonoBehaviour
{
    public enum FileType
    {
        PDF = 0x0,
        JPG = 0x01,
        DIR = 0x02
    }

    public Text curName;
    public Image curImage;
    public FileType curFileType;
    public string dirPath;
    public int id;
    public Button button;
    public Image m_SelectImage;

    public Action<FileContentItem> callBack;

    // Use this for initialization
    void Start()
    {
        button.onClick.AddListener(HandleItemClick);
    }

    private void HandleItemClick()
    {
        if (callBack != null)
        {
            if (curFileType != FileType.JPG)
            {
                if (!m_SelectImage.gameObject.activeSelf)
                {
                    m_SelectImage.gameObject.SetActive(true);
                }

                callBack(this);
            }

        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        button.onClick.RemoveListener(HandleItemClick);
    }
}
