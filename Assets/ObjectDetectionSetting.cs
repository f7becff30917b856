/*
 * Object detection settings page. It shows one row of picture and video items per layout group,
 * taken from the saved profile held by PQNormalEffectMgr or, when there is none, from the
 * ExternalCup subfolders. Start fills the rows through LoadCupItems coroutines and wires each
 * row's edit button to HandleEditBtn. Only one row is in edit mode at a time, and that row shows
 * its minus buttons and a single add button. Minus removes an item and its profile path. Add opens
 * a native file dialog, loads the pick through LoadItemExt and records it. ResetProfile drops the
 * saved profile and rebuilds every row from the folders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LordeTra;
using LordeTra.Phone;

public class ObjectDetectionSetting : SettingWidget
{
    public HorizontalLayoutGroup[] horizontalLayoutGroups;

    /// <summary>
    /// The single add button, held by the row being edited or null. The handlers create, move and
    /// destroy it.
    /// </summary>
    Button objdetectAddBtn = null;
    /// <summary>
    /// Edit button of the row currently in edit mode, or null when no row is being edited.
    /// </summary>
    Button curEditBtn = null;
    /// <summary>
    /// Caps the items loaded per row, and is also the child-count limit that decides whether the
    /// add button still fits.
    /// </summary>
    int maxRandomItemNum = maxShowItemsNumber;
    public const int maxShowItemsNumber = 8;
    /// <summary>
    /// Maps a row index to the minus buttons of that row's items, so they can be shown in edit mode
    /// and hidden afterwards.
    /// </summary>
    Dictionary<int, List<Transform>> minusBtnTrans;
    bool hasProfile = false;

    public Button[] editorBtn;
    public Button resetBtn;
    public Button openUrl;

    /// <summary>
    /// Row of curEditBtn, passed to HandleFinishEditor when a different row's edit button is
    /// pressed.
    /// </summary>
    int lastEditorIndex = 0;

    public override void OnLoad()
    {
        base.OnLoad();
        GlobalSettingMgr.instance.captionText.text = "Object Detection";
        objdetectAddBtn = null;
        curEditBtn = null;
        widgetType = LeftClickSettingType.ObjectDetection;
    }

    public override void OnChange()
    {
        base.OnChange();
        // Frees textures and other assets that nothing references after leaving this page.
        Resources.UnloadUnusedAssets();
    }

    void Start()
    {
        System.IO.FileInfo[] fileInfos = null;

        Dictionary<int, string> profileDic;
        // Keys of profileDic are row indexes into horizontalLayoutGroups and editorBtn, and values
        // are paths joined by ';'.
        hasProfile = PQNormalEffectMgr._Instance.HasProfile(out profileDic);

        minusBtnTrans = new Dictionary<int, List<Transform>>();

        if (hasProfile)
        {
            foreach (int index in profileDic.Keys)
            {
                string[] files = profileDic[index].Split(';');

                // Drops the last piece of the split. For example, 'a.png;b.png;' splits into three
                // pieces and only the two paths load.
                fileInfos = new System.IO.FileInfo[files.Length - 1];
                for (int i = 0; i < fileInfos.Length; i++)
                {
                    fileInfos[i] = new System.IO.FileInfo(files[i]);
                }
                // Passes true so paths already in the profile are not added to it again.
                StartCoroutine(LoadCupItems(fileInfos, horizontalLayoutGroups[index].transform, index, true));

                // Copies the loop variable so each listener keeps its own row.
                int tmpIndex = index;
                Button editorButton = editorBtn[tmpIndex];
                editorButton.onClick.AddListener(() => HandleEditBtn(editorButton, tmpIndex));
            }
        }
        else
        {
            // With no saved profile each subfolder of ExternalCup fills one row in name order;
            // folders beyond the rows are not shown.
            System.IO.DirectoryInfo root = new System.IO.DirectoryInfo(System.Environment.CurrentDirectory + "/ExternalCup");
            System.IO.DirectoryInfo[] dirs = root.GetDirectories();
            System.Array.Sort(dirs, (a, b) => System.StringComparer.OrdinalIgnoreCase.Compare(a.Name, b.Name));
            for (int i = 0; i < dirs.Length && i < horizontalLayoutGroups.Length; i++)
            {
                fileInfos = dirs[i].GetFiles();
                System.Array.Sort(fileInfos, (a, b) => System.StringComparer.OrdinalIgnoreCase.Compare(a.Name, b.Name));
                StartCoroutine(LoadCupItems(fileInfos, horizontalLayoutGroups[i].transform, i, false));
            }
        }

        // Rows not handled above still get edit handlers; saved rows already have theirs.
        for (int j = 0; j < editorBtn.Length; j++)
        {
            if (hasProfile && profileDic.ContainsKey(j))
            {
                continue;
            }
            int tmpIndex = j;
            Button editorButton = editorBtn[tmpIndex];
            editorButton.onClick.AddListener(() => HandleEditBtn(editorButton, tmpIndex));
        }
    }

    /// <summary>
    /// Creates one item per file for a row, up to maxRandomItemNum files in array order. Videos get
    /// a TabletopSettingInfoMedia player and other files are read as textures. There is one yield
    /// per texture, so a row fills over several frames.
    /// </summary>
    IEnumerator LoadCupItems(System.IO.FileInfo[] fileInfos, Transform parent, int index, bool inProfiled)
    {
        int minusIndex = index;
        GameObject prefab = Resources.Load<GameObject>("Prefabs/ObjDetectItem");
        List<Transform> minusTrans = new List<Transform>();
        int i = 0;
        while (i < fileInfos.Length && i < maxRandomItemNum)
        {
            string filePath = fileInfos[i].FullName;
            if(filePath.EndsWith(".mp4") || filePath.EndsWith(".avi"))
            {   
                GameObject itemObj = GameObject.Instantiate(prefab, parent);
                TabletopSettingInfoMedia settingInfoMedia = itemObj.GetComponent<TabletopSettingInfoMedia>();
                if (settingInfoMedia)
                {
                    settingInfoMedia.SetAbsolutePathStart(filePath);
                    settingInfoMedia.enabled = true;
                }
                Button minusBtn = itemObj.GetComponentInChildren<Button>();
                minusBtn.onClick.AddListener(() => HandleMinusCupItem(minusBtn, minusIndex, filePath));
                // Minus buttons start hidden and are shown only while their row is being edited.
                minusBtn.gameObject.SetActive(false);
                minusTrans.Add(minusBtn.transform);
            }
            else
            {
                WWW www = new WWW("file:///" + filePath);
                // Waits for the file read to finish, so items appear in file order.
                yield return www;
                if (www != null && www.isDone)
                {
                    GameObject itemObj = GameObject.Instantiate(prefab, parent);
                    RawImage rawimage = itemObj.GetComponent<RawImage>();
                    rawimage.texture = www.texture;

                    Button minusBtn = itemObj.GetComponentInChildren<Button>();
                    minusBtn.onClick.AddListener(() => HandleMinusCupItem(minusBtn, minusIndex, filePath));
                    minusBtn.gameObject.SetActive(false);
                    minusTrans.Add(minusBtn.transform);
                }
            }
            // Files found in the folder are recorded in the profile under this row.
            if (inProfiled == false)
            {
                PQNormalEffectMgr._Instance.AddProfilePath(filePath, index);
            }
            i++;
        }

        // Runs after all loads finish, so minus buttons are not reachable in the map until then;
        // a row the user added to meanwhile keeps its list and gets these appended.
        if (minusBtnTrans.ContainsKey(minusIndex))
        {
            minusBtnTrans[minusIndex].AddRange(minusTrans);
        }
        else
        {
            minusBtnTrans.Add(minusIndex, minusTrans);
        }
        prefab = null;
    }

    /// <summary>
    /// Removes one item from a row and its path from the profile. If the row now has room, it
    /// brings back the add button.
    /// </summary>
    void HandleMinusCupItem(Button minusBtn, int minusIndex, string path)
    {
        minusBtnTrans[minusIndex].Remove(minusBtn.transform);
        // Destroy is deferred to the end of the frame, so the parent chain and child count read
        // below still include this item.
        GameObject.Destroy(minusBtn.transform.parent.gameObject);
        Transform parent = minusBtn.transform.parent.parent;
        // The count still includes the item being removed. For example, a full row of eight items
        // with no add button counts eight, which passes the check, so the button is created.
        if (parent.childCount <= maxRandomItemNum && objdetectAddBtn == null)
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/ObjDetectAddBtn");
            GameObject go = GameObject.Instantiate(prefab, parent);
            objdetectAddBtn = go.GetComponent<Button>();
            // Finds the row index by matching the layout group transform, and falls back to row 0
            // if none matches.
            int tmpIndex = 0;
            for (int i = 0; i < horizontalLayoutGroups.Length; i++)
            {
                if (horizontalLayoutGroups[i].transform == parent)
                {
                    tmpIndex = i;
                    break;
                }
            }
            objdetectAddBtn.onClick.AddListener(() => HandleAddCupItem(objdetectAddBtn, tmpIndex));
            go.transform.SetAsLastSibling();
        }

        if (objdetectAddBtn != null)
        {
            // Keeps the add button placed after the items.
            objdetectAddBtn.transform.SetAsLastSibling();
        }
        PQNormalEffectMgr._Instance.DeleteProfilePath(path, minusIndex);
    }

    /// <summary>
    /// Opens the native open-file dialog through OpenFileDialog, then adds the first chosen file to
    /// the row and to the profile.
    /// </summary>
    void HandleAddCupItem(Button btn, int index)
    {
        string dir = System.Environment.CurrentDirectory;
        OpenFileName ofn = new OpenFileName();
        ofn.structSize = System.Runtime.InteropServices.Marshal.SizeOf(ofn);
        ofn.filter = "Image File(*.jpg *png)\0*.jpg;*.png\0";
        // A 1024-character buffer that the dialog writes the chosen path into, with maxFile giving
        // its size.
        string filePath = new string(new char[1024]);
        ofn.file = System.Runtime.InteropServices.Marshal.StringToBSTR(filePath);
        ofn.maxFile = filePath.Length;
        ofn.fileTitle = new string(new char[64]);
        ofn.maxFileTitle = ofn.fileTitle.Length;
        ofn.initialDir = dir;
        ofn.title = "Add New Item";
        ofn.defExt = "png";
        ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000008;

        if (OpenFileDialog.GetOpenFileName(ofn))
        {
            if(minusBtnTrans.ContainsKey(index) == false)
            {
                minusBtnTrans.Add(index, new List<Transform>());
            }
            if (PQNormalEffectMgr._Instance.HasProfileKey(index) == false)
            {
                List<Transform> trans = minusBtnTrans[index];
                // Empties the list, destroying each item shown from the folder before the first
                // user pick.
                while (trans.Count > 0)
                {
                    GameObject.Destroy(trans[0].parent.gameObject);
                    trans.RemoveAt(0);
                }
                minusBtnTrans[index].Clear();
            }

            List<string> files = new List<string>();
            // Walks the returned buffer as a run of null-terminated UTF-16 strings. Each step
            // skips two bytes per character plus the terminator, so 'a.png' moves 5*2+2 = 12
            // bytes. An empty string ends the run.
            long pointer = (long)ofn.file;
            string str = System.Runtime.InteropServices.Marshal.PtrToStringAuto(ofn.file);
            while (str.Length > 0)
            {
                files.Add(str);
                pointer += str.Length * 2 + 2;
                ofn.file = (System.IntPtr)pointer;
                str = System.Runtime.InteropServices.Marshal.PtrToStringAuto(ofn.file);
            }

            // Only the first entry is loaded and recorded.
            StartCoroutine(LoadItemExt(files[0], index));
            PQNormalEffectMgr._Instance.AddProfilePath(files[0], index);
        }
    }

    /// <summary>
    /// Loads one picked image into a row with its minus button visible, since that row is in edit
    /// mode.
    /// </summary>
    IEnumerator LoadItemExt(string file, int index)
    {
        WWW www = new WWW("file:///" + file);
        yield return www;
        if (www != null && www.isDone)
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/ObjDetectItem");
            GameObject itemObj = GameObject.Instantiate(prefab, horizontalLayoutGroups[index].transform);
            RawImage rawimage = itemObj.GetComponent<RawImage>();
            rawimage.texture = www.texture;

            Button minusBtn = itemObj.GetComponentInChildren<Button>();
            minusBtn.onClick.AddListener(() => HandleMinusCupItem(minusBtn, index, file));
            minusBtn.gameObject.SetActive(true);
            minusBtnTrans[index].Add(minusBtn.transform);

            // The count includes the add button and the new item. For example, seven items plus
            // the button plus the new one make nine, so the button is destroyed at once and the
            // row holds eight items.
            if (horizontalLayoutGroups[index].transform.childCount > maxRandomItemNum)
            {
                GameObject.DestroyImmediate(objdetectAddBtn.gameObject);
                objdetectAddBtn = null;
                itemObj.transform.SetAsLastSibling();
            }
            else
            {
                if (objdetectAddBtn != null)
                {
                    objdetectAddBtn.transform.SetAsLastSibling();
                }
            }
        }
    }

    /// <summary>
    /// Ends edit mode for a row. It drops the add button unless told not to, and hides that row's
    /// minus buttons.
    /// </summary>
    void HandleFinishEditor(Transform editTrans, int index, bool needDestroyAddBtn = true)
    {
        if (needDestroyAddBtn && objdetectAddBtn != null)
        {
            GameObject.Destroy(objdetectAddBtn.gameObject);
            objdetectAddBtn = null;
        }

        if (minusBtnTrans.ContainsKey(index))
        {
            for (int i = 0; i < minusBtnTrans[index].Count; i++)
            {
                minusBtnTrans[index][i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Toggles edit mode. Pressing another row's button first ends editing of the current row, then
    /// starts this one. Pressing the current row's button ends its editing.
    /// </summary>
    void HandleEditBtn(Button btn, int index)
    {
        if (curEditBtn != btn)
        {
            // The first child of the edit button's parent is taken as the row that holds the
            // items.
            Transform trans = btn.transform.parent.GetChild(0);
            if (curEditBtn != null)
            {
                curEditBtn.GetComponentInChildren<Text>().text = "Edit";
                HandleFinishEditor(curEditBtn.transform, lastEditorIndex);
            }
            // Nothing in this row is waiting to be destroyed here, so fewer than maxRandomItemNum
            // children, such as seven items, leaves room for the add button.
            if (trans.childCount < maxRandomItemNum)
            {
                GameObject prefab = Resources.Load<GameObject>("Prefabs/ObjDetectAddBtn");
                GameObject go = GameObject.Instantiate(prefab, trans);
                objdetectAddBtn = go.GetComponent<Button>();
                objdetectAddBtn.onClick.AddListener(() => HandleAddCupItem(objdetectAddBtn, index));
                go.transform.SetAsLastSibling();
            }
            if (objdetectAddBtn != null)
            {
                // Any add button still held is moved into this row and placed after the items.
                objdetectAddBtn.transform.SetParent(trans);
                objdetectAddBtn.transform.SetAsLastSibling();
            }
            curEditBtn = btn;
            lastEditorIndex = index;
            curEditBtn.GetComponentInChildren<Text>().text = "Done";
            if (minusBtnTrans.ContainsKey(index))
            {
                for (int i = 0; i < minusBtnTrans[index].Count; i++)
                {
                    minusBtnTrans[index][i].gameObject.SetActive(true);
                }
            }
        }
        else
        {
            curEditBtn.GetComponentInChildren<Text>().text = "Edit";
            HandleFinishEditor(curEditBtn.transform, index);
            curEditBtn = null;
        }
    }

    /// <summary>
    /// Rebuilds every row from the ExternalCup folder, first clearing edit mode, all items and all
    /// edit handlers.
    /// </summary>
    public void ResetProfile()
    {
        if (curEditBtn != null)
        {
            curEditBtn.GetComponentInChildren<Text>().text = "Edit";
            curEditBtn = null;
        }

        foreach (HorizontalLayoutGroup group in horizontalLayoutGroups)
        {
            while (group.transform.childCount > 0)
            {
                // DestroyImmediate lowers childCount at once. A deferred Destroy would leave the
                // count unchanged and this loop would not end.
                GameObject.DestroyImmediate(group.transform.GetChild(0).gameObject);
            }
        }

        // Clearing the saved profile makes the reload below rebuild it from ExternalCup; loads
        // still running are stopped so they add nothing to the emptied rows.
        StopAllCoroutines();
        PlayerPrefs.DeleteKey("PQNormalCupFiles");
        PlayerPrefs.Save();
        minusBtnTrans.Clear();
        System.IO.FileInfo[] fileInfos = null;
        System.IO.DirectoryInfo root = new System.IO.DirectoryInfo(RenderHeads.Media.AVProVideo.MediaPlayer.GetPath(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.RelativeToProjectFolder) + "/ExternalCup");
        System.IO.DirectoryInfo[] dirs = root.GetDirectories();
        System.Array.Sort(dirs, (a, b) => System.StringComparer.OrdinalIgnoreCase.Compare(a.Name, b.Name));

        int count = editorBtn.Length;
        for (int j = 0; j < editorBtn.Length; j++)
        {
            // Removes the handlers before adding new ones, so a button never calls HandleEditBtn
            // twice.
            editorBtn[j].onClick.RemoveAllListeners();
        }


        for (int i = 0; i < count; i++)
        {
            int tmpIndex = i;
            // Rows without a matching folder stay empty but still get an edit handler.
            if (tmpIndex <= dirs.Length - 1)
            {
                fileInfos = dirs[i].GetFiles();
                System.Array.Sort(fileInfos, (a, b) => System.StringComparer.OrdinalIgnoreCase.Compare(a.Name, b.Name));
                StartCoroutine(LoadCupItems(fileInfos, horizontalLayoutGroups[tmpIndex].transform, tmpIndex, false));
            }
            Button editorButton = editorBtn[tmpIndex];
            editorButton.onClick.AddListener(() => HandleEditBtn(editorButton, tmpIndex));
        }
    }
}
