/*
 * Uploads or deletes a batch of files on a local file server and then on a remote one, fetches
 * file lists per phone, loads textures named in a JSON list, and keeps JSON profiles in
 * PlayerPrefs. Upload stores the batch in fields and fetches the local server's file list.
 * PreCheckFileList checks that list, counts the server and starts Upload_T, which sends every
 * entry through upload one after another. Upload_T then either ends the batch or fetches the
 * remote list, which runs the same chain again. uploadCallback is called for each file result as
 * well as at the end, so one batch can call it many times.
 */
using LitJson;
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;

namespace LordeTra.Phone
{
    /// <summary>
    /// MonoBehaviour singleton, assigned in Awake, so me is null until the component has awoken.
    /// Only one upload or delete batch runs at a time.
    /// </summary>
    public class HttpManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; if several components wake, the last one replaces the earlier ones.
        /// </summary>
        private static HttpManager m_Me;
        /// <summary>
        /// Set by Upload once Check passes. It is cleared only when Upload_T finishes the second
        /// server pass or a precheck fails, so an error on a single file leaves it set until the
        /// batch ends.
        /// </summary>
        private bool isUploading = false;

        /// <summary>
        /// The remote addresses are instance fields, while the local ones are constants. upload
        /// compares its url with localHttpUrl to decide whether to post.
        /// </summary>
        public string remoteHttpUrl = "https://files.example:3391/fileServer/";
        public const string localHttpUrl = "http://127.0.0.1:3391/fileServer/";
        public string remoteReadUrl = "https://files.example:3393/";
        public const string localreadUrl = "http://127.0.0.1:3393/";
        /// <summary>
        /// True means upload and false means delete. It is taken from m_isUpload per batch and
        /// passed again when the remote list is fetched.
        /// </summary>
        bool isUpload = true;

        bool uploadingOneFile = false;

        //每次上传的最大大小
        const long maxUploadLength = 104857600;
        /// <summary>
        /// Compared with the number of entries in the server's list. A list of 20 passes and a list
        /// of 21 is refused.
        /// </summary>
        const int maxUploadFileCount = 20;

        /// <summary>
        /// Stored so the remote pass can rebuild its UpLoadFileClass from the same inputs in
        /// PreCheckFileList.
        /// </summary>
        string[] upload_Files;
        string upload_serialNum;

        /// <summary>
        /// Counts the servers processed: local first, then remote. At 2 the batch finishes.
        /// </summary>
        int curUploadServerCount = 0;

        /// <summary>
        /// Used with the "0000.000" format, so 123.4567 elapsed seconds become the name "0123.457".
        /// </summary>
        DateTime startTime;

        /// <summary>
        /// Receives (success, message). Refusals before any file is sent carry the "precheck|"
        /// prefix.
        /// </summary>
        Action<bool, string> uploadCallback;
        public static HttpManager me
        {
            get
            {
                return m_Me;
            }
        }

        /// <summary>
        /// Lets callers test for a running batch before calling Upload, which would otherwise
        /// report the busy state through the callback.
        /// </summary>
        public bool uploading
        {
            get
            {
                return isUploading;
            }
        }
        void Awake()
        {
            // File names are the seconds elapsed since this fixed date, so names from different
            // uploads stay distinct.
            startTime = new DateTime(2019, 9, 1);
            m_Me = this;
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="files">文件路径</param>
        /// <param name="serialNum">上传格式</param>
        public void Upload(string[] files, string serialNum = "2",Action<bool,string> callback=null ,bool m_isUpload=true)
        {
            // Fails when a batch is running or files is null or empty. The callback is told why,
            // and no field changes.
            if (Check(files, serialNum, callback))
            {
                uploadCallback = callback;
                isUploading = true;
                curUploadServerCount = 0;
                uploadingOneFile = false;
                isUpload = m_isUpload;
                upload_Files = files;
                upload_serialNum = serialNum;
                    // The first pass always targets the local server. For serialNum "2" the list
                    // is requested from "getPicList_2_table".
                    StartCoroutine(GetPicList(localHttpUrl, m_isUpload, $"{serialNum}_table", PreCheckFileList));
            }
        }

       /// <summary>
       /// Called by GetPicList with the server url the list came from. That url is passed on, so
       /// files go to the server whose list was checked.
       /// </summary>
       void PreCheckFileList( bool state,string ret, string url, bool isUpload )
        {
            if (state)
            {
                // A body of two characters or fewer, such as "{}" or "[]", is treated as an empty
                // list and skips the count check.
                if (!string.IsNullOrEmpty(ret) && ret.Length > 2)
                {
                    JsonData jsonData = JsonMapper.ToObject<JsonData>(ret);
                    // Refuses the batch when the server already holds more than 20 files. This
                    // only applies when uploading and a callback is set.
                    if (jsonData.Count > maxUploadFileCount && isUpload && uploadCallback != null)
                    {
                        uploadCallback(false, $"precheck|上传文件个数大最大限制");
                        isUploading = false;
                        return;
                    }
                }
                // Incremented before sending, so Upload_T sees 1 after the local pass and 2 after
                // the remote pass.
                curUploadServerCount++;
                UpLoadFileClass fileClass = new UpLoadFileClass();
                fileClass.files = upload_Files;
                fileClass.serialNum = upload_serialNum;
                fileClass.url = url;
                fileClass.isUpload = isUpload;
                UploadFileList( fileClass);
            }
            else
            {
                // Without the server's list the batch ends as a precheck failure.
                isUploading = false;
                if (uploadCallback != null)
                {
                    uploadCallback(false, "precheck|获取文件列表失败");
                }
            }
        }
        /// <summary>
        /// Takes object and hands it to Upload_T, which casts it back to UpLoadFileClass.
        /// </summary>
        void UploadFileList(object fileClass)
        {
            StartCoroutine(Upload_T(fileClass));
        }
        /// <summary>
        /// Bundles the arguments of one server pass.
        /// </summary>
        class UpLoadFileClass
        {
            public string[] files;
            public string serialNum;
            public string format;
            public string url;
            public bool isUpload;
        }

        /// <summary>
        /// Batch check. It logs and reports each refusal to the callback if one is given.
        /// </summary>
        bool Check(string[] files, string serialNum, Action<bool, string> callback)
        {
            // A call while busy is rejected and told so; the running batch goes on.
            if (isUploading)
            {
                Debug.Log("precheck|正在上传，请稍后。。。");
                if (callback != null)
                {
                    callback(false, "precheck|正在上传，请稍后...");
                }
                return false;
            }

            if (files == null || files.Length == 0)
            {
                Debug.Log("precheck|上传文件出错");
                if (callback != null)
                {
                    callback(false, "precheck|上传文件出错");
                }
                isUploading = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Single-file variant. It only logs a refusal and has no callback.
        /// </summary>
        bool Check(string file, string serialNum)
        {
            if (isUploading)
            {
                Debug.Log("正在上传，请稍后。。。");
                return false;
            }

            if (string.IsNullOrEmpty(file))
            {
                Debug.Log("上传文件出错");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the batch's entries in order, waits for each one, and then decides between
        /// finishing and starting the remote pass.
        /// </summary>
        IEnumerator Upload_T(object o_files)
        {
            UpLoadFileClass fileClass = (UpLoadFileClass)o_files;
            string[] files = fileClass.files;
            string serialNum = fileClass.serialNum;
            int i = -1;
            // do/while with a pre-increment, so at least one entry is read. An empty array would
            // throw here, which is why Check rejects it.
            do
            {
                i++;
                // In a do/while, continue jumps to the loop condition, so an empty entry is
                // skipped without ending the loop.
                if (string.IsNullOrEmpty(files[i]))
                    continue;
                Debug.Log("开始上传" + files[i]);
                // Waiting on the nested coroutine sends files one at a time. A yield break inside
                // upload ends only that file, and the loop moves on.
                yield return StartCoroutine(upload(files[i], fileClass.isUpload, serialNum, fileClass.url));
            } while (i < files.Length - 1);
            // A count of 2 means both the local and the remote pass have run.
            if (curUploadServerCount >= 2)
            {
                Debug.Log("上传结束");
                isUploading = false;
                if (uploadCallback != null)
                {
                    uploadCallback(true, string.Empty);
                }
            }
            else
            {
                Debug.Log("上传远程");
                // The remote list goes through PreCheckFileList, which raises the count to 2 and
                // re-sends the same files.
                StartCoroutine(GetPicList(remoteHttpUrl, isUpload, $"{serialNum}_table", PreCheckFileList));
            }
        }

        /// <summary>
        /// 上传
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        IEnumerator upload( string filePath, bool isUpload, string serialNum,string url)
        {
            // isUpload chooses between posting a form and sending a delete request for the same
            // path string.
            if (isUpload)
            {
                WWWForm form = new WWWForm();
                // "video|thumbnail" pairs upload both files under one timestamp name. Anything
                // else is treated as a single picture.
                string[] files=filePath.Split('|');
                try
                {
                    if (files!=null&& files.Length==2)
                    {
                        // The whole video is read into memory before its size is checked against
                        // maxUploadLength, which is 100 × 1024 × 1024 bytes.
                        byte[] videoBytes = File.ReadAllBytes(files[0]);
                        if (videoBytes.LongLength <= maxUploadLength)
                        {
                            // The video and its thumbnail share this timestamp name. The thumbnail
                            // always gets ".png", whatever its real extension.
                            string fileName = (DateTime.Now.Subtract(startTime)).TotalSeconds.ToString("0000.000");
                            form.AddBinaryData("video", videoBytes, fileName + Path.GetExtension(files[0]));
                            form.AddBinaryData("thumbnail", File.ReadAllBytes(files[1]), fileName + ".png");
                        }
                        else
                        {
                            if (uploadCallback != null)
                            {
                                uploadCallback(false, $"{filePath} 文件超过100M");
                            }
                            yield break;
                        }
                    }
                    else
                    {
                        byte[] pictureBytes = File.ReadAllBytes(filePath);
                        // 5 × 1024 × 1024 is 5,242,880 bytes, so a picture of exactly that size is
                        // still accepted.
                        if (pictureBytes.LongLength <= 5 * 1024 * 1024)
                        {
                            string fileName = (DateTime.Now.Subtract(startTime)).TotalSeconds.ToString("0000.000") + Path.GetExtension(filePath);
                            form.AddBinaryData("picture", pictureBytes, fileName);
                        }
                        else
                        {
                            if (uploadCallback != null)
                            {
                                uploadCallback(false, $"{filePath} 文件超过10M");
                            }
                            yield break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A listed file that is missing or cannot be read is reported and skipped.
                    if (uploadCallback != null)
                    {
                        uploadCallback(false, $"{filePath} 文件读取出错{e.Message}");
                    }
                    yield break;
                }
                // The form is posted only when url is the local server. For the remote pass no
                // request is made, yet the batch still completes.
                if (url.StartsWith(localHttpUrl))
                {
                    string op = "uploadFile_";
                    // A form body makes WWW post. With serialNum "2" the endpoint is
                    // "uploadFile_2" on the local server.
                    WWW www = new WWW(url + op + serialNum, form);
                    yield return www;

                    // After the yield the request has finished, so error decides between the
                    // success and failure callbacks.
                    if (www.isDone)
                    {
                        if (string.IsNullOrEmpty(www.error))
                        {
                            if (uploadCallback != null)
                            {
                                uploadCallback(true, $"{filePath}上传成功");
                            }
                        }
                        else
                        {
                            if (uploadCallback != null)
                            {
                                uploadCallback(false, $"{filePath} 文件上传出错{www.error}");
                            }
                        }
                    }
                }
            }
            else
            {
                // The endpoint name carries the serial number, such as "delFile_2". The paths go
                // in the JSON body.
                string op = "delFile_"+serialNum;
                string[] files = filePath.Split('|');
                JsonData delFiles = new JsonData();
                // Several paths become del0, del1, ...; a single path becomes "del".
                if (files.Length > 1)
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        delFiles["del" + i] = files[i];
                    }
                }
                else
                {
                    delFiles["del"] = filePath;
                }

                // A byte body makes WWW post. For example, "a|b" is sent as
                // {"del0":"a","del1":"b"}, while "a" is sent as {"del":"a"}.
                WWW www = new WWW(url + op, System.Text.Encoding.UTF8.GetBytes(delFiles.ToJson()));
                yield return www;
                if (www.isDone)
                {
                    if (string.IsNullOrEmpty(www.error))
                    {
                        if (uploadCallback != null)
                        {
                            uploadCallback(true, $"{filePath}删除成功");
                        }
                    }
                    else
                    {
                        if (uploadCallback != null)
                        {
                            uploadCallback(false, $"{filePath} 文件删除出错");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 获取远程程序图片文件名列表
        /// </summary>
        /// <returns></returns>
        IEnumerator GetPicList(string url, bool isUpload, string relativePath, Action<bool, string, string, bool> get_PicList = null)
        {
            // For example, relativePath "2_table" gives "getPicList_2_table" under the given
            // server url.
            string path = $"{url}getPicList_{ relativePath }";
            UnityWebRequest request = UnityWebRequest.Get(path);
            yield return request.SendWebRequest();
            // On an error the callback gets false, an empty body and the same url and isUpload, so
            // PreCheckFileList can end the batch.
            if (request.isDone)
            {
                if (!string.IsNullOrEmpty(request.error))
                {
                    Debug.Log($"获取文件列表失败： {request.error}   ip:{path}");
                    if (get_PicList != null)
                    {
                        get_PicList(false, string.Empty, url, isUpload);
                    }
                }
                else
                {
                    Debug.Log($"获取文件列表成功： {request.downloadHandler.text}    ip:{path}");
                    if (get_PicList != null)
                    {
                        get_PicList(true, request.downloadHandler.text, url, isUpload);
                    }
                }
            }
        }
        /// <summary>
        /// Per-phone list lookup with isUpload false. It does not touch isUploading and does not
        /// need a batch to be running.
        /// </summary>
        public void GetPicList(int phoneId, string relativePath, string imei, Action<bool, string, string, bool> callback = null)
        {
            string url;
            // Phone ids below 5000 use the local server, and all others use the remote one.
            if (phoneId < 5000)
            {
                url = localHttpUrl;
            }
            else
            {
                url = remoteHttpUrl;
            }
            StartCoroutine(GetPicList(url, false, $"{relativePath}_table_{imei}", callback));
        }

        void WriteProfile(string key, string str)
        {
            PlayerPrefs.SetString(key, str);
            PlayerPrefs.Save();
        }
        /// <summary>
        /// Returns true when the stored JSON matches str after both are normalized through LitJson.
        /// Otherwise it stores str and returns false. Both strings must be valid JSON.
        /// </summary>
        public bool CheckOrWriteProfile(string key, string str)
        {
            // GetString returns an empty string for a missing key, so a first call stores str and
            // returns false.
            string save_Profile = PlayerPrefs.GetString(key);
            if (string.IsNullOrEmpty(save_Profile))
            {
                WriteProfile(key, str);
                return false;
            }
            else
            {
                JsonData savedJson = JsonMapper.ToObject<JsonData>(save_Profile);
                JsonData newJson = JsonMapper.ToObject<JsonData>(str);
                // Both sides are re-serialized, so spacing differences in the stored text do not
                // count as a change.
                if (savedJson.ToJson() == newJson.ToJson())
                {
                    return true;
                }
                else
                {
                    WriteProfile(key, str);
                    return false;
                }
            }
        }
        /// <summary>
        /// Waits one frame first. data must be a JSON object whose values each have "name" and
        /// "id".
        /// </summary>
        IEnumerator CreateSprites(string data, Action<PQIntTex2DDictionary> callback,string serialNum="2")
        {
            yield return null;
            string url = remoteReadUrl + serialNum;
            PQIntTex2DDictionary sprites = new PQIntTex2DDictionary();
            JsonData jsons = JsonMapper.ToObject<JsonData>(data);
            // Textures load one after another. Failed entries are logged and skipped, and the
            // callback gets whatever loaded.
            foreach (string key in jsons.Keys)
            {
                JsonData json = jsons[key];
                // Files are read from remoteReadUrl, then serialNum, then "/" and the name. With
                // serialNum "2", name "a.png" is read from "2/a.png" under that url.
                string path = url +"/"+ json["name"];
                WWW request = new WWW(path);
                yield return request;
                if (request.isDone && string.IsNullOrEmpty(request.error))
                {
                    // The cast needs "id" to be a JSON integer; the texture is stored under that
                    // id.
                    int id = (int)json["id"];
                    sprites.Add(id, request.texture);
                }
                else
                {
                    Debug.Log("读取文件出错    ：" + path + "    " + request.error);
                }
            }
            if (callback != null)
            {
                callback(sprites);
            }
        }
        /// <summary>
        /// An empty or null str returns at once, and the callback is never called.
        /// </summary>
        public void createSpritesFromWeb(string str, Action<PQIntTex2DDictionary> callback, string serialNum="2")
        {
            if (string.IsNullOrEmpty(str))
            {
                return;
            }
            StartCoroutine(CreateSprites(str, callback, serialNum));
        }
        /// <summary>
        /// Uses the same 5000 threshold as GetPicList, but returns the read addresses rather than
        /// the file-server ones.
        /// </summary>
        public string GetUrlById(int phoneid )
        {
            if (phoneid<5000)
            {
                return localreadUrl;
            }
            else
            {
                return remoteReadUrl;
            }
        }
    }
}
