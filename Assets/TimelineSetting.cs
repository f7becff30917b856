/*
 * Shows a preview image for the current timeline XML in the settings panel. Init picks the source:
 * the path saved under TimelineSelectPath if that file still exists, otherwise the bundled
 * Resources timeline, deleting a stale key first. Either way the XML is parsed with Mono's
 * SecurityParser, and only the first child of TimelineEvents is read, for its smallImg attribute.
 * Importing opens a native Windows file dialog, previews the picked file and saves its path for
 * later loads.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using Mono.Xml;
using UnityEngine;
using UnityEngine.UI;
using LordeTra;
using LordeTra.Phone;

public class TimelineSetting : SettingWidget
{
    public RawImage showInfoImage;

    public override void OnLoad()
    {
        base.OnLoad();
        GlobalSettingMgr.instance.captionText.text = "Timeline";
        widgetType = LeftClickSettingType.Timeline;
        
        Init();
    }

    void Init()
    {
        string path = PlayerPrefs.GetString("TimelineSelectPath");
        if(string.IsNullOrEmpty(path))
        {
            InitInResource();
            return;
        }

        if(File.Exists(path))
        {
            InitOutPath(path);
            return;
        }
        else
        {
            PlayerPrefs.DeleteKey("TimelineSelectPath");
            InitInResource();
            return;
        }
    }

    void InitInResource()
    {
        // The smallImg value is appended to "Timeline" with no separator, so it must start with
        // one: "/img/a" becomes "Timeline/img/a". If TimelineEvents has no children the texture is
        // left unchanged.
        var xmlAsset = Resources.Load<TextAsset>("Timeline/timeline");
        SecurityParser parser = new SecurityParser();
        parser.LoadXml(xmlAsset.ToString());

        var root = parser.ToXml();

        var node = root.SearchForChildByTag("TimelineEvents");

        foreach (SecurityElement e in node.Children)//随便随一个宣传图展示
        {
            showInfoImage.texture = Resources.Load<Texture>("Timeline" + e.Attribute("smallImg"));
            break;
        }
    }

    /// <summary>
    /// False when the file has no events, so there is nothing to preview.
    /// </summary>
    bool InitOutPath(string path)
    {
        StreamReader file = new StreamReader(path);
        FileInfo info = new FileInfo(path);

        SecurityParser parser = new SecurityParser();
        parser.LoadXml(file);

        file.Dispose();
        file.Close();

        SecurityElement root = parser.ToXml();

        SecurityElement section = root.SearchForChildByTag("TimelineEvents");
        if (section == null || section.Children == null)
        {
            return false;
        }

        foreach (SecurityElement e in section.Children)//随便随一个宣传图展示
        {
            // Image paths in an external file are relative to the XML's own folder and are
            // appended directly, e.g. D:\data plus \img\a.png gives D:\data\img\a.png.
            var smallImgPath = info.Directory.FullName + e.Attribute("smallImg");
            StartCoroutine(LoadImageShowTexture(smallImgPath));
            break;
        }
        return true;
    }

    IEnumerator LoadImageShowTexture(string path)
    {
        path = path.Replace('\\', '/');

        // A missing image file clears the saved path and shows the bundled preview instead; when
        // the request below then fails, its error is set and that preview stays.
        if(!File.Exists(path))
        {
            PlayerPrefs.DeleteKey("TimelineSelectPath");
            InitInResource();
            yield return new WaitForEndOfFrame();
        }

        WWW www = new WWW("file:///" + path);
        yield return www;
        if (www.isDone && string.IsNullOrEmpty(www.error))
        {
            showInfoImage.texture = www.texture;
            showInfoImage.texture.filterMode = FilterMode.Bilinear;
        }
    }

    public override void OnChange()
    {
        base.OnChange();
        showInfoImage.texture = null;
    }

    public void OnImportNewTimeline()
    {
        string curDir = System.Environment.CurrentDirectory;//获取程序运行目录
        OpenFileName openFileName = new OpenFileName();
        openFileName.structSize = Marshal.SizeOf(openFileName);
        openFileName.filter = "Xml File(*.xml)\0*.xml\0";
        // A 1024-character buffer is passed as unmanaged memory for the dialog to write the chosen
        // path into, and maxFile tells the dialog its size.
        string filePath = new string(new char[1024]);
        openFileName.file = Marshal.StringToBSTR(filePath);  //定义缓冲，否则中文乱码
        openFileName.maxFile = filePath.Length;
        openFileName.fileTitle = new string(new char[64]);
        openFileName.maxFileTitle = openFileName.fileTitle.Length;
        // 默认路径  
        openFileName.initialDir = curDir;
        // 对话框标题  
        openFileName.title = "Import New Timeline";
        // 默认后缀名  
        openFileName.defExt = "xml";

        openFileName.flags = 0x81808;
        //打开文件
        if (OpenFileDialog.GetOpenFileName(openFileName))
        {
            List<string> pathList = new List<string>();
            // The loop reads null-terminated UTF-16 strings until an empty one, so each step moves
            // Length*2+2 bytes: for "C:\a.xml" (8 characters) the pointer advances 18 bytes to the
            // next string.
            long pointer = (long)openFileName.file;
            string file = Marshal.PtrToStringAuto(openFileName.file);
            while (file.Length > 0)
            {
                pathList.Add(file);
                pointer += file.Length * 2 + 2;
                openFileName.file = (System.IntPtr)pointer;
                file = Marshal.PtrToStringAuto(openFileName.file);
            }//返回多选时的地址
            showInfoImage.texture = null;
            // Only the first string is used as the timeline path; the preview is cleared first so
            // the old image is not shown while the new one loads. A file without events is not
            // taken, and the current timeline is shown again.
            if (InitOutPath(pathList[0]))
            {
                PlayerPrefs.SetString("TimelineSelectPath", pathList[0]);
            }
            else
            {
                Init();
            }
        }
    }
}
