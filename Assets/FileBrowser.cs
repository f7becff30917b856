/*
 * Lists the entries of the "Books" folder on the USB path as content items and lets the user walk
 * into subfolders, step back and pick one PDF. Navigation state lives in m_OpenDir, the m_OpenDirs
 * history stack and m_curSelectPdfPath. OnSelectCallback and HandleBackClick update that state and
 * then rebuild the list through UpdateWithDir. Opening hands either the current folder or the
 * chosen PDF path to MegaBookBuilder and destroys the browser. MegaBookMgr's m_isOpenFileBrowser
 * is set in InitFileBrowser and cleared on both ways out: opening a book or touching outside the
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using LordeTra;

/// <summary>
/// Lists images, PDFs and folders under "Books" on the USB drive; choosing opens either a whole
/// folder or one PDF in the book builder.
/// </summary>
public class FileBrowser : MonoBehaviour
{
    /// <summary>
    /// Shows only the last path segment of the folder on show, taken with Path.GetFileName.
    /// </summary>
    public Text m_CurShowDir;
    public ScrollRect m_ScrollRect;

    /// <summary>
    /// Parent of every instantiated list item; RemoveAllContentItem empties it before each rebuild.
    /// </summary>
    public Transform m_ContentTransform;
    public Text m_NoItemTip;
    public Button m_OpenFileBtn;

    /// <summary>
    /// Switches between the folder prompt and the PDF prompt, depending on whether a PDF has been
    /// chosen.
    /// </summary>
    public Text m_OpenFileTip;
    public Button m_BackBtn;

    public Sprite pdfSprite;
    public Sprite imgSprite;
    public Sprite dirSprite;

    private GameObject ContentItemPrefab;
    private RectTransform m_fileBrowserRect;

    /// <summary>
    /// InitFileBrowser replaces this with the USB path plus "/Books" before anything reads it.
    /// </summary>
    private string m_OpenDir = "/Books";
    /// <summary>
    /// Navigation history; the top is always the folder on show, so Back needs at least two
    /// entries.
    /// </summary>
    private Stack<string> m_OpenDirs = new Stack<string>();

    /// <summary>
    /// Looked up once in Start; while it is null, HandleOpenFile returns and the browser stays
    /// open.
    /// </summary>
    public MegaBookBuilder m_megabookBuilder;
    //打开的pdf
    private string m_curSelectPdfPath;

    /// <summary>
    /// Remembered only so the next PDF choice can hide this item's selection marker.
    /// </summary>
    private FileContentItem m_preSelectPdfItem;

    // Use this for initialization
    void Start()
    {
        // Cleared first, because InitFileBrowser returns before setting the label when no Books
        // folder exists; the label then stays empty.
        m_CurShowDir.text = string.Empty;
        InitFileBrowser();

        // Runs after InitFileBrowser, so the builder is not needed to build the list.
        m_megabookBuilder = GameObject.FindObjectOfType<MegaBookBuilder>();

        m_fileBrowserRect = GetComponent<RectTransform>();

        m_OpenFileBtn.onClick.AddListener(HandleOpenFile);

        m_BackBtn.onClick.AddListener(HandleBackClick);

        // Static event; OnDestroy must unsubscribe or a destroyed browser would keep receiving
        // touches.
        TouchClickedMeHandler.clickMeEvent += HandleClickMeEvent;
    }

    private void HandleBackClick()
    {
        // With history [Books, Books/A], Back pops A and shows Books again. With only the root
        // entry, nothing happens.
        if (m_OpenDirs.Count >= 2)
        {
            m_OpenDirs.Pop();
            m_OpenDir = m_OpenDirs.Peek();
            m_CurShowDir.text = Path.GetFileName(m_OpenDir);
            UpdateWithDir();
        }
        else
        {

        }
    }

    private void HandleOpenFile()
    {

        // The button is disabled for an empty folder, so this check blocks opening a folder with
        // no entries.
        if (m_OpenFileBtn.interactable)
        {
            //通知打开文件
            if (!Directory.Exists(m_OpenDir) || m_megabookBuilder == null)
            {
                return;
            }
            RemoveAllContentItem();

            // The browser is destroyed before the book is built, so the fields used below must
            // still be readable after DestroyImmediate.
            DestroyImmediate(this.gameObject);
            //关闭
            MegaBookMgr._Instance.m_isOpenFileBrowser = false;
            // With no PDF chosen the whole current folder is opened.
            if (string.IsNullOrEmpty(m_curSelectPdfPath))
            {
                m_megabookBuilder.UpdateWithDir(m_OpenDir);
            }
            else
            {
                m_megabookBuilder.UpdateFromPdf(m_curSelectPdfPath);
            }
        }
    }

    private void RemoveAllContentItem()
    {
        // The index never advances: each pass destroys child 0 and DestroyImmediate shrinks
        // childCount, so the loop ends when the list is empty.
        for (int index = 0; index < m_ContentTransform.childCount; index--, index++)
        {
            DestroyImmediate(m_ContentTransform.GetChild(index).gameObject);
        }
    }

    private void InitFileBrowser()
    {
        // Marks the browser as open; HandleOpenFile and HandleClickMeEvent clear the flag again
        // when they close it.
        MegaBookMgr._Instance.m_isOpenFileBrowser = true;
        //清空
        RemoveAllContentItem();

        // Loaded once here and reused by UpdateWithDir for every later listing.
        ContentItemPrefab = Resources.Load<GameObject>("Prefabs/ContentItem");

        // The root is always the Books folder directly under InputManager's usbPath.
        m_OpenDir = InputManager._Instance.usbPath + "/Books";
        // Without a Books folder the list stays empty and the history stack stays empty too.
        if (!Directory.Exists(m_OpenDir))
        {
            return;
        }

        // The root becomes the bottom history entry, which Back never pops.
        m_OpenDirs.Push(m_OpenDir);
        // Returns full paths of files and subfolders together, so the loop below tells them apart
        // with File.Exists and Directory.Exists.
        string[] files = Directory.GetFileSystemEntries(m_OpenDir);
        for (int index = 0; index < files.Length; index++) 
        {
            string entry = files[index];
            if (File.Exists(entry))
            {
                // Extensions are compared with ==, which is case-sensitive, so names such as
                // photo.JPG or book.PDF are not listed.
                string ext = Path.GetExtension(entry);
                if (ext == ".jpg" || ext == ".png")
                {
                    GameObject obj = GameObject.Instantiate(ContentItemPrefab, m_ContentTransform);
                    FileContentItem cur = obj.GetComponent<FileContentItem>();
                    cur.curName.text = Path.GetFileName(entry);
                    cur.curImage.sprite = imgSprite;
                    // PNG files are also tagged as the JPG type; both use the image sprite.
                    cur.curFileType = FileContentItem.FileType.JPG;
                    cur.callBack = OnSelectCallback;
                    // The id is the position among all entries, folders included, not among the
                    // shown items.
                    cur.id = index;

                    cur.dirPath = entry;
                }
                else if (ext == ".pdf")
                {
                    GameObject obj = GameObject.Instantiate(ContentItemPrefab, m_ContentTransform);
                    FileContentItem cur = obj.GetComponent<FileContentItem>();
                    cur.curName.text = Path.GetFileName(entry);
                    cur.curImage.sprite = pdfSprite;
                    cur.curFileType = FileContentItem.FileType.PDF;
                    cur.callBack = OnSelectCallback;
                    cur.id = index;

                    cur.dirPath = entry;
                }
            }
            else if (Directory.Exists(entry))
            {
                // Folder items get no id; only their path and callback are set.
                GameObject obj = GameObject.Instantiate(ContentItemPrefab, m_ContentTransform);
                FileContentItem cur = obj.GetComponent<FileContentItem>();
                cur.curName.text = Path.GetFileName(entry);
                cur.curImage.sprite = dirSprite;
                cur.curFileType = FileContentItem.FileType.DIR;

                cur.dirPath = entry;
                cur.callBack = OnSelectCallback;
            }
        }

        // The count includes files of other types, so a folder holding only such files still
        // enables the open button with no visible items.
        if (files.Length > 0)
        {
            if (m_NoItemTip.gameObject.activeSelf)
            {
                m_NoItemTip.gameObject.SetActive(false);
            }

            if (!m_OpenFileBtn.interactable)
            {
                m_OpenFileBtn.interactable = true;
            }
            // Both branches set the same folder prompt. This clears a PDF prompt left over from
            // earlier.
            m_OpenFileTip.text = "Open images in this folder";
        }
        else
        {
            if (!m_NoItemTip.gameObject.activeSelf)
            {
                m_NoItemTip.gameObject.SetActive(true);
            }

            if (m_OpenFileBtn.interactable)
            {
                m_OpenFileBtn.interactable = false;
            }

            m_OpenFileTip.text = "Open images in this folder";
        }

        m_CurShowDir.text = Path.GetFileName(m_OpenDir);
    }

    /// <summary>
    /// Repeats InitFileBrowser's listing for m_OpenDir but never touches the history stack. Callers
    /// push (OnSelectCallback) or pop (HandleBackClick) before calling it. If the folder no longer
    /// exists, the list stays empty and the button and tip keep their previous state.
    /// </summary>
    private void UpdateWithDir()
    {
        RemoveAllContentItem();
        // A PDF chosen in the folder left behind is forgotten: open now opens this folder.
        m_curSelectPdfPath = null;
        if (Directory.Exists(m_OpenDir))
        {
            string[] files = Directory.GetFileSystemEntries(m_OpenDir);
            for (int index = 0; index < files.Length; index++)
            {
                string entry = files[index];
                if (File.Exists(entry))
                {
                    string ext = Path.GetExtension(entry);
                    if (ext == ".jpg" || ext == ".png")
                    {
                        GameObject obj = GameObject.Instantiate(ContentItemPrefab, m_ContentTransform);
                        FileContentItem cur = obj.GetComponent<FileContentItem>();
                        cur.curName.text = Path.GetFileName(entry);
                        cur.curImage.sprite = imgSprite;
                        cur.curFileType = FileContentItem.FileType.JPG;
                        cur.callBack = OnSelectCallback;
                        cur.id = index;

                        cur.dirPath = entry;
                    }
                    else if (ext == ".pdf")
                    {
                        GameObject obj = GameObject.Instantiate(ContentItemPrefab, m_ContentTransform);
                        FileContentItem cur = obj.GetComponent<FileContentItem>();
                        cur.curName.text = Path.GetFileName(entry);
                        cur.curImage.sprite = pdfSprite;
                        cur.curFileType = FileContentItem.FileType.PDF;
                        cur.callBack = OnSelectCallback;
                        cur.id = index;

                        cur.dirPath = entry;
                    }
                }
                else if (Directory.Exists(entry))
                {
                    GameObject obj = GameObject.Instantiate(ContentItemPrefab, m_ContentTransform);
                    FileContentItem cur = obj.GetComponent<FileContentItem>();
                    cur.curName.text = Path.GetFileName(entry);
                    cur.curImage.sprite = dirSprite;
                    cur.curFileType = FileContentItem.FileType.DIR;

                    cur.dirPath = entry;
                    cur.callBack = OnSelectCallback;
                }
            }

            // As in InitFileBrowser, the test counts every entry, so unlisted file types still
            // count.
            if (files.Length > 0)
            {
                if (m_NoItemTip.gameObject.activeSelf)
                {
                    m_NoItemTip.gameObject.SetActive(false);
                }

                if (!m_OpenFileBtn.interactable)
                {
                    m_OpenFileBtn.interactable = true;
                }
                m_OpenFileTip.text = "Open images in this folder";
            }
            else
            {
                if (!m_NoItemTip.gameObject.activeSelf)
                {
                    m_NoItemTip.gameObject.SetActive(true);
                }

                if (m_OpenFileBtn.interactable)
                {
                    m_OpenFileBtn.interactable = false;
                }

                m_OpenFileTip.text = "Open images in this folder";
            }
        }
    }

    /// <summary>
    /// Called by a content item when it is chosen. Folder items navigate, PDF items select, and
    /// image items cause no change.
    /// </summary>
    private void OnSelectCallback(FileContentItem item)
    {
        if (item.curFileType == FileContentItem.FileType.DIR)
        {
            // The label takes the item's shown name, which matches Path.GetFileName of the new
            // m_OpenDir.
            m_CurShowDir.text = item.curName.text;
            m_OpenDir = item.dirPath;
            // Pushing before UpdateWithDir keeps the rule that the top of the stack is the folder
            // on show.
            m_OpenDirs.Push(m_OpenDir);
            UpdateWithDir();
        }
        else if (item.curFileType == FileContentItem.FileType.PDF)
        {
            // The chosen path is kept until UpdateWithDir clears it on navigation or
            // HandleOpenFile uses it.
            m_curSelectPdfPath = item.dirPath;
            // The prompt now refers to the PDF, since HandleOpenFile opens m_curSelectPdfPath
            // whenever it is set.
            m_OpenFileTip.text = "Open this Pdf file";

            // Only one PDF stays highlighted; the previous item's marker is hidden.
            if (m_preSelectPdfItem != null && m_preSelectPdfItem.m_SelectImage.gameObject.activeSelf)
            {
                m_preSelectPdfItem.m_SelectImage.gameObject.SetActive(false);
            }

            m_preSelectPdfItem = item;

            // Re-enables opening in case the button was disabled.
            if (!m_OpenFileBtn.interactable)
            {
                m_OpenFileBtn.interactable = true;
            }
        }
    }

    /// <summary>
    /// Receives screen positions from the static TouchClickedMeHandler.clickMeEvent, which Start
    /// subscribed to.
    /// </summary>
    private void HandleClickMeEvent(Vector2 pos)
    {

        // A touch outside the panel closes the browser without opening anything.
        if (!RectTransformUtility.RectangleContainsScreenPoint(this.transform as RectTransform, pos))
        {
            // The items are removed and the open flag is cleared before the object is destroyed,
            // matching the order in HandleOpenFile.
            RemoveAllContentItem();
            MegaBookMgr._Instance.m_isOpenFileBrowser = false;

            // DestroyImmediate runs OnDestroy at once, which unsubscribes this handler from the
            // static event.
            DestroyImmediate(this.gameObject);
        }

    }

    void OnDestroy()
    {
        // The null check protects a second OnDestroy pass, since the stack is set to null here.
        if (m_OpenDirs != null)
        {
            m_OpenDirs.Clear();
            m_OpenDirs = null;
        }


        // Only the Back listener is removed here; the static touch event is unsubscribed just
        // below.
        m_BackBtn.onClick.RemoveListener(HandleBackClick);

        TouchClickedMeHandler.clickMeEvent -= HandleClickMeEvent;
    }

}
