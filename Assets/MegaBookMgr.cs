/*
 * Builds flip-book pages from the image files in the Books folder under InputManager's usbPath,
 * pairing files into one front and one back texture per page. It also relays button actions to
 * callbacks that other code registers. Init clears state and loads the folder, getParams hands out
 * the page list, and Reset drops both pages and callbacks, so Init must run again afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LordeTra;

public class MegaBookMgr : SingletonClass<MegaBookMgr>
{
    private bool init = false;//初始化过东西之后避免video还加载一遍
    public bool m_isOpenFileBrowser;//对文件夹按钮的操作事件，有两个个控件可触发此事件
    int numPages;

    private List<MegaBookPageParams> m_params;//图片集合

    private Action ChangeBackCallback;//改背景事件回调
    private Action OpenCallback;//打开文件回调
    private Action<bool> changePdfTipCallback;//改变pdf内容可见性回调

    public bool isInit()
    {
        return init;
    }
    public void Init()
    {
        m_isOpenFileBrowser = false;//对文件夹按钮的操作时，防止重复按，判断有弹出文件夹显示
        init = false;

        string folderPath = InputManager._Instance.usbPath + "/Books";

        if (m_params != null)
        {
            m_params.Clear();
        }
        m_params = new List<MegaBookPageParams>();

        UpdateWithDir(folderPath);

        init = true;
    }

    public void UpdateWithDir(string dirPath)
    {
        if (Directory.Exists(dirPath))
        {
            string[] files = Directory.GetFiles(dirPath);
            if (files.Length == 0) return;
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);

            if (Application.isPlaying)
            {
                // Two files make one page, rounded down: 7 files give 3 pages, and the last file
                // is never read.
                numPages = files.Length / 2;
                MakePageTextures(files);
            }
        }
        else
        {
            // A missing folder clears the shared usbPath, so a later Init looks in "/Books"
            // instead.
            InputManager._Instance.hasUsb = false;
            InputManager._Instance.usbPath = string.Empty;
        }

    }

    private void MakePageTextures(string[] files)
    {
        // Page i uses files[2i] as its front and files[2i+1] as its back; e.g. page 1 uses files 2
        // and 3, in name order. The extension test is case-sensitive, so ".JPG" does not match and
        // that page is skipped.
        for (int i = 0; i < numPages; ++i)
        {
            if (IsPicture(files[i * 2]) && IsPicture(files[i * 2 + 1]))
            {
                MegaBookPageParams param = new MegaBookPageParams();
                // These start as 1x1 placeholders; LoadImage resizes each texture to the decoded
                // image.
                Texture2D[] pageTex = new Texture2D[] { new Texture2D(1, 1, TextureFormat.RGB24, true), new Texture2D(1, 1, TextureFormat.RGB24, true) };
                pageTex[0].filterMode = FilterMode.Bilinear;
                pageTex[0].wrapMode = TextureWrapMode.Repeat;
                pageTex[0].LoadImage(ReadImageBytes(files[i * 2]));
                pageTex[1].filterMode = FilterMode.Bilinear;
                pageTex[1].wrapMode = TextureWrapMode.Repeat;
                pageTex[1].LoadImage(ReadImageBytes(files[i * 2 + 1]));
                param.front = pageTex[0];
                param.back = pageTex[1];

                m_params.Add(param);
            }
        }
    }

    private bool IsPicture(string path)
    {
        string ext = Path.GetExtension(path);
        return ext == ".jpg" || ext == ".png" || ext == ".jpeg";
    }

    private byte[] ReadImageBytes(string path)
    {
        // A missing file clears the shared USB state and yields null for that page image.
        if (!File.Exists(path))
        {
            InputManager._Instance.hasUsb = false;
            InputManager._Instance.usbPath = string.Empty;
            return null;
        }
        FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
        fileStream.Seek(0, SeekOrigin.Begin);
        byte[] bytes = new byte[fileStream.Length];
        fileStream.Read(bytes, 0, (int)fileStream.Length);
        fileStream.Close();
        fileStream.Dispose();
        fileStream = null;

        return bytes;
    }

    public List<MegaBookPageParams> getParams()
    {
        return m_params;
    }

    public void Reset()
    {
        init = false;
        m_isOpenFileBrowser = false;
        if (m_params != null)
        {
            m_params.Clear();
            m_params = null;
        }
        if (ChangeBackCallback != null)
        {
            ChangeBackCallback = null;
        }
        if (OpenCallback != null)
        {
            OpenCallback = null;
        }
        if (changePdfTipCallback != null)
        {
            changePdfTipCallback = null;
        }
    }

    public void HandleChangeBackGround()
    {
        if (ChangeBackCallback != null)
        {
            ChangeBackCallback();
        }
    }
    public void OpenFileBrowser()
    {
        if (OpenCallback != null)
        {
            OpenCallback();
        }
    }
    /// <summary>
    /// Replaces any earlier callbacks; only one pair is ever kept.
    /// </summary>
    public void RegisterCallBack(Action changeBackCallback, Action openFileBrowser)
    {
        ChangeBackCallback = changeBackCallback;
        OpenCallback = openFileBrowser;
    }

    public void RegisterPdfCallback(Action<bool> pdf_callback)
    {
        changePdfTipCallback = pdf_callback;
    }

    public void ChangePdfVisible(bool state)
    {
        if (changePdfTipCallback != null)
        {
            changePdfTipCallback(state);
        }

    }

    public bool isFliping;
}
