/*
 * Lets the user view, edit and upload the media set of the current table. Remote images and videos
 * are fetched by id into two horizontal rows, and a PDF or PowerPoint file can be turned into page
 * images in a third row. Start requests the remote list, GetPicList fills picDics, and
 * LoadPhoneItems builds the rows. An editor button opens one edit session: add buttons queue local
 * files in uploadList, and minus buttons remove items and record remote ids in deleteList.
 * HandleUpdateOrImport closes the session and, if anything changed, chains deletion, upload and a
 * reset broadcast through HttpManager callbacks. isUploading blocks new edits while that chain or
 * a reset runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LordeTra.Phone
{
    /// <summary>
    /// The settings panel keeps three rows of items: row 0 holds images, row 1 holds videos and row
    /// 2 holds document pages. Each row's RectTransform width is kept equal to the sum of its
    /// children's widths plus spacing between them, by hand, every time a child is added or
    /// destroyed.
    /// </summary>
    public class PhoneIdentifySetting : SettingWidget
    {
        /// <summary>
        /// Indexed 0, 1 and 2 for images, videos and document pages. Every method that adds or
        /// removes a child also adjusts that row's sizeDelta.x, so the layout group and the width
        /// must be changed together.
        /// </summary>
        public HorizontalLayoutGroup[] horizontalLayoutGroups;

        /// <summary>
        /// The editor button whose session is open. It is null when no session is open. While it is
        /// set, edits for other sections are refused.
        /// </summary>
        private Button curEditBtn;

        /// <summary>
        /// Set while a delete/upload chain or a reset is in flight. Every user entry point returns
        /// early while it is true. The success or precheck-failure callbacks and ResetCallback
        /// clear it.
        /// </summary>
        private bool isUploading = false;

        /// <summary>
        /// Minus-button transforms for rows 0 and 1 only, so a session can show or hide them all at
        /// once. Row 2 page items are not tracked here.
        /// </summary>
        private Dictionary<int, List<Transform>> minusBtnTrans;
        /// <summary>
        /// Remote ids from picDics that the user removed during the session. They are resolved to
        /// file names only when the update is sent.
        /// </summary>
        private List<int> deleteList = new List<int>();
        /// <summary>
        /// Local files queued for upload. Each key is the item's sibling index in its row, plus
        /// 10000 for the video row, so 3 means image child 3 and 10003 means video child 3.
        /// </summary>
        private Dictionary<int, string> uploadList = new Dictionary<int, string>();
        /// <summary>
        /// Local page-image paths produced from a PDF or PPT. A non-empty list makes the update
        /// replace every remote file.
        /// </summary>
        private List<string> docSavedList = new List<string>();

        public Button[] editorBtn;
        public Button resetBtn;

        public Text curTipText;

        /// <summary>
        /// Remote id mapped to the entry's file name and optional video name, as last returned by
        /// the server.
        /// </summary>
        private Dictionary<int, VideoPicture> picDics;
        /// <summary>
        /// Marker file written by the PPT2PNG converter. Its appearance signals that conversion
        /// finished, and its text holds the status.
        /// </summary>
        private string ppt_tempPath;
        /// <summary>
        /// Set by a reset so that the next completed LoadPhoneItems broadcasts a reset message to
        /// clients.
        /// </summary>
        private bool reset_clicked = false;

        /// <summary>
        /// The open PDF renderer and document. They are closed and replaced on each new PDF and
        /// released in OnDestroy.
        /// </summary>
        private PdfCore2 core;
        private PdfDocument doc;

        public override void OnLoad()
        {
            base.OnLoad();
            // Resolved against the process working directory, the same base used for the converter
            // executable.
            ppt_tempPath = Environment.CurrentDirectory + "/PPT2PNG/ppt_temp";
            GlobalSettingMgr.instance.captionText.text = "Phone Update";
            curEditBtn = null;
            widgetType = LeftClickSettingType.PhoneIdentify;

        }

        public override void OnChange()
        {
            base.OnChange();
            // Lets textures from destroyed row items be freed when the panel changes.
            Resources.UnloadUnusedAssets();
        }

        void Start()
        {
            // Start is called again after an upload or reset completes, so the per-row lists are
            // emptied rather than reallocated. Callers clear the row children themselves before
            // calling it.
            if (minusBtnTrans != null)
            {
                minusBtnTrans.Clear();
            }
            else
            {
                minusBtnTrans = new Dictionary<int, List<Transform>>();
            }
            minusBtnTrans[0] = new List<Transform>();
            minusBtnTrans[1] = new List<Transform>();

            curTipText.text = String.Empty;
            if (picDics == null)
            {
                picDics = new Dictionary<int, VideoPicture>();
            }
            else
            {
                picDics.Clear();
            }
            // The request is asynchronous; GetPicList receives the JSON and starts building the
            // rows.
            HttpManager.me.GetPicList(1, NetManager.me.tableId.ToString(), String.Empty, GetPicList);

            for (int i = 0; i < editorBtn.Length; i++)
            {
                // index and btn are copied per iteration so each lambda captures its own button
                // and position rather than the final loop value.
                int index = i;
                Button btn = editorBtn[index];

                // Removing old listeners first keeps repeated calls to Start from stacking
                // duplicate handlers on the same button.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => HandleEditBtn(btn, index));
            }
        }

        /// <summary>
        /// 获取最新的远程文件的列表
        /// </summary>
        private void GetPicList(bool status, string result,string url,bool isupload)
        {
            // The tip is set here but only replaced once LoadPhoneItems finishes or the request
            // fails.
            curTipText.text = "正在获取资源...";
            if (status)
            {
                // The response is a JSON object whose values each carry id and name, and
                // optionally videoName.
                var jd = JsonMapper.ToObject<JsonData>(result);
                // A top-level "result" key means no list was returned. In that case nothing is
                // loaded and the rows stay empty.
                if (jd.ContainsKey("result"))
                {
                    return;
                }

                // Entries with a videoName later go to the video row, and the others go to the
                // image row. Because Dictionary.Add is used, a repeated id in the response throws.
                foreach (string key in jd.Keys)
                {
                    if (jd[key].ContainsKey("videoName"))
                    {
                        picDics.Add((int)jd[key]["id"], new VideoPicture()
                        {
                            name = (string)jd[key]["name"],
                            videoName = (string)jd[key]["videoName"]
                        });
                    }
                    else
                    {
                        picDics.Add((int)jd[key]["id"], new VideoPicture()
                        {
                            name = (string)jd[key]["name"],
                            videoName = String.Empty
                        });
                    }

                }
                Debug.LogError("加载远程图片结束");
                // Row building runs as a coroutine because each item's image is downloaded in
                // turn.
                StartCoroutine(LoadPhoneItems());
            }
            else
            {
                curTipText.text = "同步资源列表出错";
            }
        }

        /// <summary>
        /// Same parsing as GetPicList, but it rebuilds picDics without checking for "result" and
        /// without touching the rows.
        /// </summary>
        private void GetPicListUpdate(bool status, string result, string url, bool isupload)
        {
            curTipText.text = "正在获取资源...";
            if (status)
            {
                var jd = JsonMapper.ToObject<JsonData>(result);
                if (picDics == null)
                {
                    picDics = new Dictionary<int, VideoPicture>();
                }
                else
                {
                    picDics.Clear();
                }
                foreach (string key in jd.Keys)
                {
                    if (jd[key].ContainsKey("videoName"))
                    {
                        picDics.Add((int)jd[key]["id"], new VideoPicture()
                        {
                            name = (string)jd[key]["name"],
                            videoName = (string)jd[key]["videoName"]
                        });
                    }
                    else
                    {
                        picDics.Add((int)jd[key]["id"], new VideoPicture()
                        {
                            name = (string)jd[key]["name"],
                            videoName = String.Empty
                        });
                    }

                }
                Debug.LogError("加载远程图片结束");
            }
            else
            {
                curTipText.text = "同步资源列表出错";
            }
        }

        /// <summary>
        /// 获取远程文件对应的图片,解析
        /// </summary>
        IEnumerator LoadPhoneItems()
        {
            // Items are built in picDics enumeration order. Each download is awaited before the
            // next starts, so the rows fill one item at a time.
            GameObject prefab = Resources.Load<GameObject>("Prefabs/ObjDetectItem");
            foreach (var pic in picDics)
            {
                // A non-empty videoName puts the entry in row 1; otherwise it goes in row 0.
                int group = string.IsNullOrEmpty(pic.Value.videoName) ? 0 : 1;
                string path = string.Format("{0}{1}/{2}", HttpManager.me.GetUrlById(0), NetManager.me.tableId.ToString(), pic.Value.name);
                WWW www = new WWW(path);
                yield return www;
                // A failed download is skipped without a placeholder, so that id has no item in
                // the row.
                if (string.IsNullOrEmpty(www.error) && www.isDone)
                {
                    GameObject obj = Instantiate<GameObject>(prefab, horizontalLayoutGroups[group].transform);
                    RectTransform itemTrans = obj.transform as RectTransform;

                    RectTransform parentRect = horizontalLayoutGroups[group].transform as RectTransform;

                    // childCount already includes the new item, so the first child adds no
                    // spacing. For example, with width 200 and spacing 10, the first item gives
                    // 200 and the second gives 410.
                    float spacing = horizontalLayoutGroups[group].transform.childCount > 1 ? horizontalLayoutGroups[group].spacing : 0;

                    parentRect.sizeDelta += new Vector2(itemTrans.sizeDelta.x + spacing, 0);

                    RawImage rawImage = obj.GetComponent<RawImage>();
                    rawImage.texture = www.texture;

                    Button minusBtn = obj.GetComponentInChildren<Button>();
                    // The remote id is passed so a removal is recorded in deleteList. pic is the
                    // foreach variable, captured per iteration.
                    minusBtn.onClick.AddListener(() => HandleMinusCupItem(minusBtn, pic.Key, pic.Value.name, group));
                    // Minus buttons start hidden and are shown only when an image/video edit
                    // session opens.
                    minusBtn.gameObject.SetActive(false);

                    minusBtnTrans[group].Add(minusBtn.transform);

                }
            }

            curTipText.text = "同步资源结束";

            // After a reset, clients are told to reload only once the panel itself has been
            // rebuilt from the server.
            if (reset_clicked)
            {
                reset_clicked = false;
                var jd = new JsonData();
                jd["reset"] = String.Empty;
                NetManager.me.SendToClientByNet(jd, -999);
            }
            prefab = null;
        }

        /// <summary>
        /// Removes one item from row 0 or 1. Items loaded from the server have a real picDicIndex;
        /// items added locally pass -1, so only their queued upload is dropped.
        /// </summary>
        private void HandleMinusCupItem(Button minusBtn, int picDicIndex, string path, int group)
        {
            if (isUploading)
            {
                return;
            }
            // The key is read before the object is destroyed, because the sibling index is gone
            // once it is. Keys in uploadList are sibling indices (videos offset by 10000), so a
            // removal shifts the positions of the items after it and their keys move with them.
            int uploadKey = minusBtn.transform.parent.GetSiblingIndex() + group * 10000;
            minusBtnTrans[group].Remove(minusBtn.transform);

            RectTransform itemRect = minusBtn.transform.parent as RectTransform;
            RectTransform parentRect = horizontalLayoutGroups[group].transform as RectTransform;
            // The count is taken before the item is destroyed. If it is the only child, the width
            // returns to 0; otherwise its width and one spacing are subtracted.
            if (horizontalLayoutGroups[group].transform.childCount > 1)
            {
                parentRect.sizeDelta = new Vector2(parentRect.sizeDelta.x - itemRect.sizeDelta.x - horizontalLayoutGroups[group].spacing, parentRect.sizeDelta.y);
            }
            else
            {
                parentRect.sizeDelta = new Vector2(0, parentRect.sizeDelta.y);
            }
            // DestroyImmediate is used so that sibling indices of the remaining children are
            // already shifted when the upload keys are renumbered below.
            DestroyImmediate(minusBtn.transform.parent.gameObject);

            if (uploadList.ContainsKey(uploadKey))
            {
                uploadList.Remove(uploadKey);
            }
            List<int> keys = new List<int>(uploadList.Keys);
            // Keys are processed in ascending order so each one moves into the slot just freed.
            // For example, with 4 removed, 5 becomes 4 and then 6 becomes 5, and Add never meets
            // an existing key. Only keys in the same row's range move.
            keys.Sort();
            foreach (int key in keys)
            {
                if (key > uploadKey && key < group * 10000 + 10000)
                {
                    uploadList.Add(key - 1, uploadList[key]);
                    uploadList.Remove(key);
                }
            }
            // Locally added items pass -1, which is never a key, so only removals of server items
            // reach deleteList.
            if (picDics.ContainsKey(picDicIndex))
            {
                deleteList.Add(picDicIndex);
            }
        }

        /// <summary>
        /// Opens a native file dialog for row index 0 (images), 1 (video) or 2 (PDF/PPT) and hands
        /// the chosen paths to LoadItemExt.
        /// </summary>
        private void HandleAddPhoneItem(Button btn, int index)
        {
            if (isUploading)
            {
                return;
            }

            string initialDir = Environment.CurrentDirectory;
            OpenFileName openFileName = new OpenFileName();
            // The structure size must be set before the native call so the dialog knows which
            // layout it was given.
            openFileName.structSize = System.Runtime.InteropServices.Marshal.SizeOf(openFileName);
            if (index == 0)
            {
                openFileName.filter = "Images File(*.jpg *png)\0*.jpg;*.png\0";
            }
            else if (index == 1)
            {
                openFileName.filter = "Video File(*.mp4)\0*.mp4\0";
            }
            else if (index == 2)
            {
                openFileName.filter = "PPT File(*.ppt *.pptx)\0*.ppt;*.pptx\0";
            }

            // A 1024-character buffer is allocated for the returned path or paths, and its length
            // is passed as the capacity.
            string filepath = new string(new char[1024]);
            openFileName.file = System.Runtime.InteropServices.Marshal.StringToBSTR(filepath);
            openFileName.maxFile = filepath.Length;
            openFileName.fileTitle = new string(new char[64]);
            openFileName.maxFileTitle = openFileName.fileTitle.Length;
            openFileName.initialDir = initialDir;
            openFileName.title = "Add New Item";
            if (index == 0)
                openFileName.defExt = ".png";
            else if (index == 1)
                openFileName.defExt = ".mp4";
            else if (index == 2)
                openFileName.defExt = ".pdf";
            openFileName.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000008;
            if (index == 0)
                openFileName.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008;

            if (OpenFileDialog.GetOpenFileName(openFileName))
            {
                List<string> result = new List<string>();
                // The buffer holds null-terminated UTF-16 strings ending with an empty one. Each
                // step skips the string's characters at 2 bytes each, plus 2 bytes for the
                // terminator. For example, "C:\a" advances 10 bytes.
                long pointer = (long)openFileName.file;
                string path = Marshal.PtrToStringAuto(openFileName.file);
                while (path.Length > 0)
                {
                    result.Add(path);
                    pointer += path.Length * 2 + 2;
                    openFileName.file = (IntPtr)pointer;
                    path = Marshal.PtrToStringAuto(openFileName.file);
                }

                // A single result is already a full path. With several results, the first is the
                // directory and the rest are file names, joined below. Video and document sections
                // always pass the list unchanged.
                if (index > 0 || result.Count == 1)
                {
                    StartCoroutine(LoadItemExt(result.ToArray(), index));
                }
                else if (result.Count > 1)
                {
                    string[] srcFiles = new string[result.Count - 1];
                    for (int i = 0; i < srcFiles.Length; i++)
                    {
                        srcFiles[i] = Path.Combine(result[0], result[i + 1]);
                    }

                    StartCoroutine(LoadItemExt(srcFiles, index));
                }
            }
        }

        /// <summary>
        /// Turns chosen local files into items in the section's row and queues them for upload.
        /// Document files are handed to page conversion instead.
        /// </summary>
        IEnumerator LoadItemExt(string[] files, int index)
        {
            // The add-button index is cast directly to UpdateType, so the switch cases follow that
            // numbering.
            UpdateType opType = (UpdateType)index;
            switch (opType)
            {
                case UpdateType.Image:
                    {
                        GameObject prefab = Resources.Load<GameObject>("Prefabs/ObjDetectItem");
                        foreach (var file in files)
                        {
                            WWW www = new WWW("file:///" + file);
                            yield return www;
                            if (string.IsNullOrEmpty(www.error) && www.isDone)
                            {
                                // The add button is the last child before instantiation. It is
                                // moved back to the end afterwards so it stays to the right of new
                                // items.
                                Transform addBtn = horizontalLayoutGroups[index].transform.GetChild(horizontalLayoutGroups[index].transform.childCount - 1);
                                GameObject obj = Instantiate<GameObject>(prefab, horizontalLayoutGroups[index].transform);

                                RectTransform itemTrans = obj.transform as RectTransform;

                                RectTransform parentRect = horizontalLayoutGroups[index].transform as RectTransform;

                                // The new item is already counted, so spacing is added whenever
                                // the row had any child before it.
                                float spacing = horizontalLayoutGroups[index].transform.childCount > 1 ? horizontalLayoutGroups[index].spacing : 0;

                                parentRect.sizeDelta = new Vector2(parentRect.sizeDelta.x + itemTrans.sizeDelta.x + spacing, parentRect.sizeDelta.y);

                                RawImage rawImage = obj.GetComponent<RawImage>();
                                rawImage.texture = www.texture;

                                Button minusBtn = obj.GetComponentInChildren<Button>();
                                // -1 marks a local item, so removing it only drops its uploadList
                                // entry.
                                minusBtn.onClick.AddListener(() => HandleMinusCupItem(minusBtn, -1, string.Empty, index));
                                minusBtn.gameObject.SetActive(true);

                                minusBtnTrans[index].Add(minusBtn.transform);

                                if (addBtn != null)
                                {
                                    addBtn.SetAsLastSibling();
                                }

                                // Read after the add button is moved to the end, so this is the
                                // item's final position and matches the keys HandleMinusCupItem
                                // renumbers.
                                int picDicIndex = obj.transform.GetSiblingIndex();

                                // If a key is already taken, its path is overwritten rather than
                                // added twice.
                                if (uploadList.ContainsKey(picDicIndex))
                                {
                                    uploadList[picDicIndex] = file;
                                }
                                else
                                {
                                    uploadList.Add(picDicIndex, file);
                                }
                            }
                            else
                            {
                                Debug.LogError("文件加载失败： " + file + "    message:    " + www.error);
                            }
                        }
                    }
                    break;
                case UpdateType.Video:
                    {
                        // Only the first chosen video is used.
                        string file = files[0];
                        GameObject prefab = Resources.Load<GameObject>("Prefabs/ObjDetectItem");
                        Transform addBtn = horizontalLayoutGroups[index].transform.GetChild(horizontalLayoutGroups[index].transform.childCount - 1);
                        GameObject obj = Instantiate<GameObject>(prefab, horizontalLayoutGroups[index].transform);

                        // The prefab's media component, when present, starts previewing the file.
                        // Its frame is read again at upload time to produce a thumbnail.
                        TabletopSettingInfoMedia media = obj.GetComponent<TabletopSettingInfoMedia>();
                        if (media)
                        {
                            media.SetAbsolutePathStart(file);
                            media.enabled = true;
                        }

                        RectTransform itemTrans = obj.transform as RectTransform;

                        RectTransform parentRect = horizontalLayoutGroups[index].transform as RectTransform;

                        float spacing = horizontalLayoutGroups[index].transform.childCount > 1 ? horizontalLayoutGroups[index].spacing : 0;

                        parentRect.sizeDelta = new Vector2(parentRect.sizeDelta.x + itemTrans.sizeDelta.x + spacing, parentRect.sizeDelta.y);

                        Button minusBtn = obj.GetComponentInChildren<Button>();
                        minusBtn.onClick.AddListener(() => HandleMinusCupItem(minusBtn, -1, string.Empty, index));
                        minusBtn.gameObject.SetActive(true);

                        minusBtnTrans[index].Add(minusBtn.transform);
                        if (addBtn != null)
                        {
                            addBtn.SetAsLastSibling();
                        }

                        // Video keys are offset by 10000 so they do not collide with image keys in
                        // the shared uploadList.
                        int picDicIndex = obj.transform.GetSiblingIndex() + 10000;

                        if (uploadList.ContainsKey(picDicIndex))
                        {
                            uploadList[picDicIndex] = file;
                        }
                        else
                        {
                            uploadList.Add(picDicIndex, file);
                        }
                    }
                    break;
                case UpdateType.Doc:
                    {
                        string doc_file = files[0];
                        // Parsing runs as its own coroutine because page rendering and image
                        // loading span several frames.
                        StartCoroutine(StartParseDocFile(doc_file));
                    }
                    break;
            }
        }

        /// <summary>
        /// Replaces row 2 with page images from a PDF (rendered here) or a PPT/PPTX (converted by
        /// an external PPT2PNG process). The rendered images go into docSavedList for upload.
        /// </summary>
        IEnumerator StartParseDocFile(string doc_file)
        {
            // Prepares OfficeFileUpload.fileSaveDir, where the page images are written.
            OfficeFileUpload.InitAndCheck();

            GameObject prefab = Resources.Load<GameObject>("Prefabs/ObjDetectItem");

            RectTransform parentRect = horizontalLayoutGroups[2].transform as RectTransform;
            // Every child of row 2 is removed, including its add button. The row ends empty and
            // its width is reset to 0.
            for (int index = parentRect.childCount - 1; index >= 0; index--)
            {
                DestroyImmediate(parentRect.GetChild(index).gameObject);
            }

            parentRect.sizeDelta = new Vector2(0, parentRect.sizeDelta.y);

            string ext = Path.GetExtension(doc_file);
            if (ext == ".pdf")
            {
                // Any previously opened PDF is closed before a new renderer is created.
                if (core != null)
                {
                    if (doc != null)
                    {
                        core.closeDocument(doc);
                    }
                    core = null;
                    doc = null;
                }
                core = new PdfCore2();
                doc = core.newDocument(doc_file);

                int count = core.getPageCount(doc);
                // At most 21 pages are rendered (indices 0 through 20). A document of 30 pages
                // yields pages 0–20 only.
                for (int index = 0; index < count && index <= 20; index++)
                {
                    int width, height;
                    // Returns raw BGRA pixels with their size through out parameters, or null for
                    // a page that could not be rendered. A null page is skipped.
                    byte[] bgra = core.getPage(doc, index, out width, out height);
                    if (bgra != null)
                    {
                        // Files are named by page index, so a later PDF overwrites earlier pages
                        // with the same index.
                        string path = OfficeFileUpload.fileSaveDir + "/pq_pdf_" + index + ".jpg";
                        core.SaveJpg(bgra, width, height, path);
                        // Each saved JPEG is read back from disk to get a texture for the item.
                        WWW www = new WWW("file:///" + path);
                        yield return www;
                        if (string.IsNullOrEmpty(www.error) && www.isDone)
                        {
                            GameObject obj = Instantiate<GameObject>(prefab, horizontalLayoutGroups[2].transform);
                            RectTransform itemTrans = obj.transform as RectTransform;
                            RectTransform pParentRect = horizontalLayoutGroups[2].transform as RectTransform;
                            float spacing = horizontalLayoutGroups[2].transform.childCount > 1
                                ? horizontalLayoutGroups[2].spacing
                                : 0;
                            pParentRect.sizeDelta = new Vector2(pParentRect.sizeDelta.x + itemTrans.sizeDelta.x + spacing, pParentRect.sizeDelta.y);
                            Button minusBtn = obj.GetComponentInChildren<Button>();
                            // Page items have no removal, so their minus button stays hidden and
                            // is not tracked.
                            minusBtn.gameObject.SetActive(false);

                            RawImage rawImage = obj.GetComponent<RawImage>();
                            rawImage.texture = www.texture;
                            // Only pages that loaded successfully are queued for upload.
                            docSavedList.Add(path);
                        }
                    }
                }
            }
            else if (ext == ".ppt" || ext == ".pptx")
            {
                string ppt2png_path = Environment.CurrentDirectory + "/PPT2PNG/PPT2PNG.exe";
                if (File.Exists(ppt2png_path))
                {
                    // Any converter still running is killed so its marker file cannot be mistaken
                    // for this run's result.
                    System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("PPT2PNG");
                    foreach (var pro in processes)
                    {
                        pro.Kill();
                    }
                  
                    // The marker is deleted before waiting starts; otherwise a stale marker would
                    // end the wait immediately.
                    if (File.Exists(ppt_tempPath))
                        File.Delete(ppt_tempPath);
                    
                    // The watcher starts before the process so it can begin polling at once. It
                    // only reacts when the marker file appears.
                    StartCoroutine(WaitForPPTParse());

                    System.Diagnostics.Process bg_process = new System.Diagnostics.Process();
                    bg_process.StartInfo.FileName = ppt2png_path;
                    // Arguments are the mode word "ppt", the source file, and the output
                    // directory, each path quoted to allow spaces.
                    bg_process.StartInfo.Arguments = string.Format("ppt \"{0}\" \"{1}\"", doc_file, OfficeFileUpload.fileSaveDir);
                    bg_process.StartInfo.UseShellExecute = false;
                    bg_process.StartInfo.CreateNoWindow = true;
                    bg_process.Start();
                }
            }
        }


        /// <summary>
        /// Polls every 0.2 s for the converter's marker file, reads its text as the status, then
        /// passes every file in the output directory to HandlePPTCallback.
        /// </summary>
        IEnumerator WaitForPPTParse()
        {
            string status = string.Empty;
            while (Application.isPlaying)
            {
                // Polling continues until the marker exists or play mode ends. If play ends first,
                // status stays empty and the conversion is reported as failed.
                if (File.Exists(ppt_tempPath))
                {
                    // wait 1/2 s to see that the file is closed.
                    yield return new WaitForSeconds(0.5f);
                    status = File.ReadAllText(ppt_tempPath);
                    break;
                }
                curTipText.text = "正在加载PPT,请稍后.";
                yield return new WaitForSeconds(0.2f);
            }
            //去掉result中结尾的'\r'
            status = status.TrimEnd(new[] { '\r' });
            //去掉result中结尾的'\n'
            status = status.TrimEnd(new[] { '\n' });

            // Every file in the save directory is passed on, sorted character by character
            // ignoring case. The page order therefore follows the file names as text.
            string[] pages = Directory.GetFiles(OfficeFileUpload.fileSaveDir);
            Array.Sort(pages, StringComparer.OrdinalIgnoreCase);
            // The converter reports success by starting its status with "success". Any other text
            // counts as failure.
            if (status.StartsWith("success"))
            {
                HandlePPTCallback(true, status, pages);
            }
            else
            {
                HandlePPTCallback(false, status, pages);
            }
        }

        void HandlePPTCallback(bool state, string msg, string[] files)
        {
            // On success the pages are loaded into row 2. On failure the open session is ended by
            // re-enabling its editor button.
            Debug.Log("status : " + state + "    msg:    " + msg);
            if (state)
            {
                StartCoroutine(HandlePPTLoad(files));
            }
            else
            {
                curTipText.text = "文件解析失败";
                curEditBtn.interactable = true;
                curEditBtn = null;
            }
        }

        IEnumerator HandlePPTLoad(string[] files)
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/ObjDetectItem");

            if (files != null && files.Length > 0)
            {
                // At most 21 files are shown, matching the PDF page limit.
                for (int i = 0; i < files.Length && i <= 20; i++)
                {
                    WWW image_www = new WWW("file:///" + files[i]);
                    yield return image_www;
                    if (string.IsNullOrEmpty(image_www.error) && image_www.isDone)
                    {
                        GameObject obj = Instantiate<GameObject>(prefab, horizontalLayoutGroups[2].transform);

                        RectTransform itemTrans = obj.transform as RectTransform;

                        RectTransform parentRect = horizontalLayoutGroups[2].transform as RectTransform;

                        float spacing = horizontalLayoutGroups[2].transform.childCount > 1 ? horizontalLayoutGroups[2].spacing : 0;

                        parentRect.sizeDelta = new Vector2(parentRect.sizeDelta.x + itemTrans.sizeDelta.x + spacing, parentRect.sizeDelta.y);

                        Button minusBtn = obj.GetComponentInChildren<Button>();
                        // Page items are display-only, so their minus buttons are hidden and not
                        // tracked.
                        minusBtn.gameObject.SetActive(false);


                        RawImage rawImage = obj.GetComponent<RawImage>();
                        rawImage.texture = image_www.texture;
                    }
                }
                // All listed files are queued, including any beyond the displayed 21 or ones that
                // failed to load.
                docSavedList.AddRange(files);
                curTipText.text = "文件加载成功";
            }
        }

        /// <summary>
        /// Starts the server-side update chain. Deletions take priority; if deleteList is empty,
        /// pending document pages replace every remote file; otherwise the chain jumps straight to
        /// uploading queued files.
        /// </summary>
        private void HandleUpdate(UpdateType op)
        {
            if (deleteList.Count > 0)
            {
                string deleteString = string.Empty;
                if (deleteList.Count == 1)
                {
                    // deleteList holds remote ids. Each is resolved to its file name through
                    // picDics.
                    deleteString = picDics[deleteList[0]].name;
                }
                else
                {
                    //删除的列表delete
                    for (int i = 0; i < deleteList.Count; i++)
                    {
                        // Names are joined with '|' and no trailing separator. For example, ids
                        // mapping to "a.png" and "b.mp4" give "a.png|b.mp4".
                        if (i != deleteList.Count - 1)
                        {
                            deleteString = deleteString + picDics[deleteList[i]].name + "|";
                        }
                        else
                        {
                            deleteString += picDics[deleteList[i]].name;
                        }
                    }
                }
                // The single '|'-joined string is sent as one entry. The false flag selects this
                // deletion request; the upload step passes true.
                HttpManager.me.Upload(new string[1] { deleteString }, NetManager.me.tableId.ToString(), HandleDeleCallback, false);//DeleteFile
            }
            else if (docSavedList.Count > 0)
            {
                string deleteString = string.Empty;
                int j = 0;
                // Every remote name in picDics is joined the same way, so a document import
                // removes all existing remote files before uploading the pages.
                foreach (KeyValuePair<int, VideoPicture> pair in picDics)
                {
                    if (j != picDics.Count - 1)
                    {
                        deleteString = deleteString + pair.Value.name + "|";
                    }
                    else
                    {
                        deleteString += pair.Value.name;
                    }
                    j++;
                }
                Debug.Log("删除所有目录文件");
                HttpManager.me.Upload(new string[1] { deleteString }, NetManager.me.tableId.ToString(), HandleDocCallback, false);//删除上传的目录中的文件
            }
            else
            {
                // No deletion is needed, so the delete step is treated as already succeeded and
                // goes on to upload uploadList.
                HandleDeleCallback(true, string.Empty);
            }

        }

        /// <summary>
        /// After all remote files are deleted for a document import, uploads the page images. Its
        /// result is reported through HandleUploadTip.
        /// </summary>
        private void HandleDocCallback(bool status, string msg)
        {
            // A "precheck" failure message carries its text after a 9-character prefix. For
            // example, "precheck:busy" shows "busy". Only this failure ends the upload state.
            if (!status && msg.StartsWith("precheck"))
            {
                curTipText.text = msg.Substring(9, msg.Length - 9);
                isUploading = false;
                return;
            }

            // Only a success with an empty message continues. A success with text does nothing
            // further.
            if (status && string.IsNullOrEmpty(msg))
            {
                //开始更新文件
                Debug.Log("上传 ppt or pdf");
                HttpManager.me.Upload(docSavedList.ToArray(), NetManager.me.tableId.ToString(), HandleUploadTip, true);//更新上传,这是最后上传一次
            }
            else if (!status)
            {
                curTipText.text = msg;
            }
        }


        /// <summary>
        /// 删除旧文件
        /// </summary>
        /// <param name="status"></param>
        /// <param name="msg"></param>
        private void HandleDeleCallback(bool status, string msg)
        {
            // Same precheck handling as HandleDocCallback: the 9-character prefix is dropped and
            // the upload state ends.
            if (!status && msg.StartsWith("precheck"))
            {
                curTipText.text = msg.Substring(9, msg.Length - 9);
                isUploading = false;
                return;
            }

            if (status && string.IsNullOrEmpty(msg))
            {
                //开始更新文件
                if (uploadList.Count > 0)
                {
                    List<string> uploadFiles = new List<string>();
                    // Every uploadList entry becomes one upload string. Images are sent as their
                    // path; videos are sent as "video|thumbnail" pairs.
                    foreach (var pair in uploadList)
                    {
                        string directory = Path.GetDirectoryName(pair.Value);
                        string file_withoutExt = Path.GetFileNameWithoutExtension(pair.Value);
                        string ext = Path.GetExtension(pair.Value);

                        // The comparison is exact, so only a lowercase ".mp4" extension takes the
                        // video path.
                        if (ext != ".mp4")
                        {
                            uploadFiles.Add(pair.Value);
                        }
                        else
                        {

                            Debug.Log("子物体数目： " + horizontalLayoutGroups[1].transform.childCount);

                            // Video keys are sibling index + 10000, so key 10003 reads child 3 of
                            // the video row, whose media preview supplies the thumbnail.
                            Transform tempTrans = horizontalLayoutGroups[1].transform.GetChild(pair.Key - 10000);

                            if (tempTrans)
                            {
                                TabletopSettingInfoMedia media = tempTrans.GetComponent<TabletopSettingInfoMedia>();
                                Texture2D sourceTex;
                                // The thumbnail is written beside the video with the same base
                                // name. For example, C:/v/clip.mp4 gives C:/v/clip.png, and the
                                // entry becomes "C:/v/clip.mp4|C:/v/clip.png".
                                string saveFile = directory + "/" + file_withoutExt + ".png";
                                File.WriteAllBytes(saveFile, media.getRawData(out sourceTex));
                                uploadFiles.Add(pair.Value + "|" + saveFile);
                                // The texture from getRawData is destroyed once its bytes are on
                                // disk.
                                GameObject.Destroy(sourceTex);
                            }
                        }
                    }

                    //更新文件
                    HttpManager.me.Upload(uploadFiles.ToArray(), NetManager.me.tableId.ToString(), HandleUploadTip, true);//更新上传

                }
                else
                {
                    // Nothing to upload, so the chain goes straight to the completion step as a
                    // success.
                    HandleUploadTip(true, string.Empty);
                }
            }
            else if (!status)
            {
                curTipText.text = msg;
            }
        }

        private void HandleUploadFiles()
        {

        }

        /// <summary>
        /// 提示上传结果
        /// </summary>
        /// <param name="status"></param>
        /// <param name="msg"></param>
        private void HandleUploadTip(bool status, string msg)
        {
            // The final step of the update chain. On full success it clears every row and queue,
            // reloads from the server through Start, and broadcasts a reset to clients.
            if (status)
            {
                if (String.IsNullOrEmpty(msg))
                {
                    for (int j = 0; j < horizontalLayoutGroups.Length; j++)
                    {
                        HorizontalLayoutGroup layoutGroup = horizontalLayoutGroups[j];
                        // Children are destroyed from the last index down, so remaining indices
                        // stay valid while deleting.
                        for (int index = layoutGroup.transform.childCount; index > 0; index--)
                        {
                            DestroyImmediate(layoutGroup.transform.GetChild(index - 1).gameObject);
                        }

                        RectTransform parentRect = layoutGroup.transform as RectTransform;
                        parentRect.sizeDelta = new Vector2(0, parentRect.sizeDelta.y);
                    }
                    curTipText.text = "文件上传完成";
                    isUploading = false;
                    uploadList.Clear();
                    deleteList.Clear();
                    docSavedList.Clear();
                    // Start refetches the remote list and rebuilds rows 0 and 1 from it. Row 2
                    // stays empty.
                    Start();
                    var jd = new JsonData();
                    jd["reset"] = String.Empty;
                    // The reset message goes out with -999 as the target argument, the same call
                    // used after a reset in LoadPhoneItems.
                    NetManager.me.SendToClientByNet(jd, -999);
                }
                else
                {
                    // A success carrying text only shows that text.
                    curTipText.text = msg;
                }
            }
            else
            {
                if (msg.StartsWith("precheck"))
                {
                    // A precheck failure drops the 9-character prefix and ends the upload state.
                    // Other failures only show their message.
                    curTipText.text = msg.Substring(9, msg.Length - 9);
                    isUploading = false;
                    return;
                }
                curTipText.text = msg;
            }
        }

        /// <summary>
        /// Opens an edit session for one editor button. Position 0 edits the image and video rows;
        /// any other position edits the document row. Only one session may be open at a time.
        /// </summary>
        private void HandleEditBtn(Button btn, int index)
        {
            // Pressing the button whose session is already open does nothing.
            if (curEditBtn != btn)
            {
                if (curEditBtn != null)
                {
                    curTipText.text = "请先上传资源";
                    return;
                }

                if (isUploading)
                {
                    curTipText.text = "请等待上传完成";
                    return;
                }

                if (index == 0)
                {
                    // Both row 0 and row 1 get an add button. addIndex carries the row, so each
                    // opens the dialog for images or video.
                    for (int i = 0; i < 2; i++)
                    {
                        int addIndex = i;
                        Transform parent = horizontalLayoutGroups[i].transform;
                        GameObject addBtnObj = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/ObjDetectAddBtn"), parent);

                        RectTransform addbtnTrans = addBtnObj.transform as RectTransform;
                        RectTransform parentRect = parent as RectTransform;
                        // The spacing is read from horizontalLayoutGroups[index], which is row 0
                        // here, for both rows.
                        float spacing = parent.childCount > 1 ? horizontalLayoutGroups[index].spacing : 0;
                        parentRect.sizeDelta = new Vector2(parentRect.sizeDelta.x + addbtnTrans.sizeDelta.x + spacing, parentRect.sizeDelta.y);

                        Button addbtn = addBtnObj.GetComponent<Button>();
                        addbtn.onClick.AddListener(() => HandleAddPhoneItem(addbtn, addIndex));
                        // The add button is kept as the last child. LoadItemExt and
                        // HandleUpdateOrImport rely on finding it there.
                        addbtn.transform.SetAsLastSibling();
                    }
                }
                else
                {
                    Transform parent = horizontalLayoutGroups[2].transform;
                    // An add button is created only for an empty document row. A row still holding
                    // pages gets none.
                    if (parent.childCount == 0)
                    {
                        GameObject addBtnObj = Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/ObjDetectAddBtn"), parent);

                        RectTransform addbtnTrans = addBtnObj.transform as RectTransform;
                        RectTransform parentRect = parent as RectTransform;
                        float spacing = parent.childCount > 1 ? horizontalLayoutGroups[2].spacing : 0;
                        parentRect.sizeDelta = new Vector2(parentRect.sizeDelta.x + addbtnTrans.sizeDelta.x + spacing, parentRect.sizeDelta.y);

                        Button addbtn = addBtnObj.GetComponent<Button>();
                        // The document add button always opens the PPT/PPTX dialog.
                        addbtn.onClick.AddListener(() => HandleAddPhoneItem(addbtn, 2));
                        addbtn.transform.SetAsLastSibling();
                    }
                }


                // Server items in rows 0 and 1 become removable only in the image/video session.
                if (index == 0)
                {
                    for (int i = 0; i < minusBtnTrans[0].Count; i++)
                    {
                        minusBtnTrans[0][i].gameObject.SetActive(true);
                    }
                    for (int i = 0; i < minusBtnTrans[1].Count; i++)
                    {
                        minusBtnTrans[1][i].gameObject.SetActive(true);
                    }
                }
                // The active button is disabled so it cannot open a second session.
                // HandleUpdateOrImport or a reset turns it back on.
                curEditBtn = btn;
                curEditBtn.interactable = false;
            }
        }

        /// <summary>
        /// Closes the session for the editor button at position index and either starts the update
        /// chain or undoes the session's UI changes. A call for a different position than the open
        /// session is refused.
        /// </summary>
        public void HandleUpdateOrImport(int index)
        {
            if (isUploading)
            {
                curTipText.text = "请等待上传完成";
                return;
            }
            if (curEditBtn == null)
            {
                return;
            }

            // The open session's position is found by searching editorBtn. It stays -1 if the
            // button is not in the array.
            int curIndex = -1;
            for (int i = 0; i < editorBtn.Length; i++)
            {
                if (curEditBtn == editorBtn[i])
                {
                    curIndex = i;
                    break;
                }
            }
            if (curIndex != index)
            {
                curTipText.text = "请先更新已有的变化";
                return;
            }


            // The session ends before the update, so a failure in the chain leaves no session
            // open.
            curEditBtn.interactable = true;
            curEditBtn = null;

            // Any queued upload, deletion or document page counts as a change.
            if (uploadList.Count > 0 || deleteList.Count > 0 || docSavedList.Count > 0)
            {
                isUploading = true;
                HandleUpdate((UpdateType)index);
            }
            else
            {
                if (index == 0)
                {
                    for (int i = 0; i < minusBtnTrans[0].Count; i++)
                    {
                        minusBtnTrans[0][i].gameObject.SetActive(false);
                    }
                    for (int i = 0; i < minusBtnTrans[1].Count; i++)
                    {
                        minusBtnTrans[1][i].gameObject.SetActive(false);
                    }

                    // With no changes, the add buttons are removed from the end of rows 0 and 1
                    // and their widths taken off. The video row is handled only when row 0 has
                    // children.
                    if (horizontalLayoutGroups[0].transform.childCount > 0)
                    {
                        GameObject photo_addBtnObj = horizontalLayoutGroups[0].transform.GetChild(horizontalLayoutGroups[0].transform.childCount - 1)
                            .gameObject;
                        RectTransform addbtnTrans = photo_addBtnObj.transform as RectTransform;
                        RectTransform parentRect = horizontalLayoutGroups[0].transform as RectTransform;
                        // The add button is still a child when counted, so one spacing is
                        // subtracted unless it is the row's only child.
                        float spacing = horizontalLayoutGroups[0].transform.childCount > 1
                            ? horizontalLayoutGroups[0].spacing
                            : 0;
                        parentRect.sizeDelta = new Vector2(parentRect.sizeDelta.x - addbtnTrans.sizeDelta.x - spacing,
                            parentRect.sizeDelta.y);

                        DestroyImmediate(photo_addBtnObj);


                        GameObject video_addBtnObj =
                            horizontalLayoutGroups[1].transform.GetChild(horizontalLayoutGroups[1].transform.childCount - 1)
                                .gameObject;
                        RectTransform addbtnTrans1 = video_addBtnObj.transform as RectTransform;
                        RectTransform parentRect1 = horizontalLayoutGroups[1].transform as RectTransform;
                        float spacing1 = horizontalLayoutGroups[1].transform.childCount > 1
                            ? horizontalLayoutGroups[1].spacing
                            : 0;
                        parentRect1.sizeDelta = new Vector2(parentRect1.sizeDelta.x - addbtnTrans1.sizeDelta.x - spacing1,
                            parentRect1.sizeDelta.y);

                        DestroyImmediate(video_addBtnObj);
                    }
                }

                else if (index == 1)
                {
                    // For the document session, the last child of row 2 is taken as its add button
                    // and removed.
                    GameObject addBtnObj = horizontalLayoutGroups[2].transform.GetChild(horizontalLayoutGroups[2].transform.childCount - 1).gameObject;

                    RectTransform addbtnTrans = addBtnObj.transform as RectTransform;
                    RectTransform parentRect = horizontalLayoutGroups[2].transform as RectTransform;
                    float spacing = horizontalLayoutGroups[2].transform.childCount > 1 ? horizontalLayoutGroups[2].spacing : 0;
                    parentRect.sizeDelta = new Vector2(parentRect.sizeDelta.x - addbtnTrans.sizeDelta.x - spacing, parentRect.sizeDelta.y);

                    DestroyImmediate(addBtnObj);
                }
            }



        }

        void OnDestroy()
        {
            Resources.UnloadUnusedAssets();
            StopAllCoroutines();

            // The PDF document is closed before releasing the renderer, as when a new PDF replaces
            // it.
            if (core != null)
            {
                if (doc != null)
                {
                    core.closeDocument(doc);
                }
                core = null;
                doc = null;
            }
        }

        /// <summary>
        /// Clears all three rows locally and asks NetManager to restore default files.
        /// ResetCallback then reloads the panel and, once rows are rebuilt, clients are told to
        /// reset.
        /// </summary>
        public void HandleResetBtnClick()
        {
            if (isUploading)
            {
                curTipText.text = "请等待上传结束...";
                return;
            }
            // An open edit session ends with the rows it edited.
            if (curEditBtn != null)
            {
                curEditBtn.interactable = true;
                curEditBtn = null;
            }
            for (int j = 0; j < horizontalLayoutGroups.Length; j++)
            {
                HorizontalLayoutGroup layoutGroup = horizontalLayoutGroups[j];
                for (int index = layoutGroup.transform.childCount; index > 0; index--)
                {
                    DestroyImmediate(layoutGroup.transform.GetChild(index - 1).gameObject);
                }

                RectTransform parentRect = layoutGroup.transform as RectTransform;
                parentRect.sizeDelta = new Vector2(0, parentRect.sizeDelta.y);
            }

            // reset_clicked makes the next LoadPhoneItems broadcast the reset; isUploading blocks
            // edits until ResetCallback runs.
            reset_clicked = true;
            isUploading = true;
            NetManager.me.SetDefaultFiles(null, true, ResetCallback);
        }

        /// <summary>
        /// Empties the queues and reruns Start to refetch the list. isUploading is cleared here,
        /// before the rows finish loading.
        /// </summary>
        private void ResetCallback()
        {
            uploadList.Clear();
            deleteList.Clear();
            docSavedList.Clear();
            Start();
            isUploading = false;
        }

        /// <summary>
        /// Asks NetManager to set default files with the "setdefaultfiles" argument and no
        /// callback. This is allowed only when no upload and no edit session is in progress.
        /// </summary>
        public void HandleSetDefaultClick()
        {
            if (isUploading)
            {
                curTipText.text = "请等待上传结束...";
                return;
            }
            if(curEditBtn != null)
            {
                curTipText.text = "请先上传文件...";
                return;
            }

            NetManager.me.SetDefaultFiles("setdefaultfiles", true, null);
        }
    }
}
