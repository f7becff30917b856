/*
 * A singleton manager for the floating photos; it is not a MonoBehaviour. FrameStateMgr calls Init
 * and then StartLoad when the main ocean scene loads. StartLoad loads the prefab and the built-in
 * textures and spawns the first photo, and each photo's Start then schedules the next spawn
 * through LoadNextFlowImage, up to Max_Num. Pictures come from a random file in the selected
 * folder under the USB path when a USB is present, otherwise from the built-in textures. The
 * manager also passes finger releases to every photo and clamps photo widths to the scaleSize
 * range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class FlowImageMgr
{
    private static FlowImageMgr me;
    /// <summary>
    /// Created on first access and kept for the rest of the run; Reset clears the photo list but
    /// keeps this instance.
    /// </summary>
    public static FlowImageMgr _Instance
    {
        get
        {
            if (me == null)
            {
                me = new FlowImageMgr();
            }
            return me;
        }
    }
    public GameObject Flow_Image_Prefab;
    public Texture2D[] tex2D;
    public List<FlowImage> Flow_Images;
    public const int Max_Num = 2;
    /// <summary>
    /// Number of photos spawned so far; it is also the next photo's id and sets its spawn height.
    /// </summary>
    public int Cur_Exsit_Num;
    /// <summary>
    /// Suffix for photo names; it runs 0 to 100 and then starts again at 0.
    /// </summary>
    public int load_flowimage_times = 0;
    public float Spaw_Interanl = 10f;

    private string flowimagesdir;
    private string flowImageLoadDir;
    /// <summary>
    /// Names of the folders under the USB FlowImage directory, in the same sorted order
    /// UpdateFileDir selects by.
    /// </summary>
    private string[] dirNames = new string[1];
    /// <summary>
    /// Only x (minimum width) and z (maximum width and zoom target) are read here.
    /// </summary>
    public Vector3 scaleSize = new Vector3(3, 5, 10);
    
    public void Init()
    {
        Cur_Exsit_Num = 0;
        Flow_Images = new List<FlowImage>();
        // The desk tag's select index minus one picks the folder; a select index of 3 loads
        // dirs[2].
        UpdateFileDir(DeskTagMgr._Instance.m_TagObjectSelectIndex - 1);
    }
    //load 
    public void StartLoad()
    {
        // This must run before LoadOneFlowImage, which needs the prefab to instantiate and tex2D
        // for the fallback pictures.
        Flow_Image_Prefab = Resources.Load<GameObject>("Prefabs/FlowImage");
        tex2D = Resources.LoadAll<Texture2D>("FlowImage");
        LoadOneFlowImage();
    }
    /// <summary>
    /// After this, Init must run again before any spawn, because LoadOneFlowImage adds to the list.
    /// </summary>
    public void Reset()
    {
        if (Flow_Images != null)
        {
            Flow_Images.Clear();
            Flow_Images = null;
        }
        Cur_Exsit_Num = 0;
    }
    public void LoadOneFlowImage()
    {
        if (Cur_Exsit_Num >= Max_Num)
        {
            return;
        }
        GameObject flowImageObj = GameObject.Instantiate(Flow_Image_Prefab);
        // Height comes from the camera helper for the slot; x and z are fixed. GetOriginPosById
        // repeats the same steps, so a recycled photo returns to the same spot.
        Vector3 viewpos = CameraViewManager._Instance.GetViewPortLeftPos(120 - Cur_Exsit_Num);
        viewpos.x = -250;
        viewpos.z = 0;
        flowImageObj.transform.position = viewpos;
        flowImageObj.name = "FlowImage" + load_flowimage_times;
        FlowImage flowImage = flowImageObj.GetComponent<FlowImage>();
        flowImage.Is_Touched = false;
        // The id is the spawn index, which Reset later uses to find this spawn position.
        flowImage.Flow_Image_Id = Cur_Exsit_Num;
        flowImage.isLoadImage = false;
        Flow_Images.Add(flowImage);
        Material mat = flowImageObj.GetComponent<Renderer>().material;
        flowImage.GameCorStart(mat);
        Cur_Exsit_Num++;
        load_flowimage_times++;
        if (load_flowimage_times > 100)
        {
            load_flowimage_times = 0;
        }
    }

    /// <summary>
    /// Yields only while a USB file downloads; the built-in fallback finishes in the same frame.
    /// </summary>
    public IEnumerator LoadImageFormDir(FlowImage flowImage, Transform trans, Material mat)
    {
        string path = GetLoadImageDir();
        if (InputManager._Instance.hasUsb && !string.IsNullOrEmpty(path))
        {
            string[] files = Directory.GetFiles(path);
            if (files.Length > 0)
            {
                int random = UnityEngine.Random.Range(0, files.Length);
                // The chosen file is turned into a file URL with backslashes.
                string downPath = "file:///" + files[random].Replace('/', '\\');
                WWW www = new WWW(downPath);
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    if (www.isDone)
                    {
                        // Each load makes a new texture, so the one loaded before is freed.
                        GameObject.Destroy(flowImage.usbTexture);
                        mat.mainTexture = www.texture;
                        flowImage.usbTexture = mat.mainTexture;
                        // Sizing divides by 54 as integers: a 1920x1080 picture gives 35, clamped
                        // to 10, so x = 10 and z = 10 / 1.78 ≈ 5.6. A 1080x1920 picture gives z =
                        // 10 and x ≈ 5.6.
                        float aspect = mat.mainTexture.width * 1f / mat.mainTexture.height;
                        flowImage.Image_Aspect = aspect;
                        // Landscape pictures clamp their width; portrait and square ones clamp
                        // their height.
                        if (mat.mainTexture.width > mat.mainTexture.height)
                        {
                            float x = GetRightScaleSize(mat.mainTexture.width / 54);
                            trans.localScale = new Vector3(x, 1, x / aspect);
                        }
                        else
                        {
                            float z = GetRightScaleSize(mat.mainTexture.height / 54);
                            trans.localScale = new Vector3(z * aspect, 1, z);
                        }
                        // originScale is taken after fitting, so later shrink and zoom-out tweens
                        // return to this size.
                        flowImage.originScale = trans.localScale;
                        flowImage.isLoadImage = true;
                    }
                }
                // On a download error nothing on the photo changes; the request is disposed either
                // way.
                www.Dispose();
            }
            else
            {
                // An empty USB folder falls back to a built-in texture.
                int index = UnityEngine.Random.Range(0, tex2D.Length);
                mat.mainTexture = tex2D[index];
                float aspect = mat.mainTexture.width * 1f / mat.mainTexture.height;
                flowImage.Image_Aspect = aspect;
                if (mat.mainTexture.width > mat.mainTexture.height)
                {
                    float x = GetRightScaleSize(mat.mainTexture.width / 54);
                    trans.localScale = new Vector3(x, 1, x / aspect);
                }
                else
                {
                    float z = GetRightScaleSize(mat.mainTexture.height / 54);
                    trans.localScale = new Vector3(z * aspect, 1, z);
                }
                flowImage.isLoadImage = true;
                flowImage.originScale = trans.localScale;
            }
        }
        else
        {
            int index = UnityEngine.Random.Range(0, tex2D.Length);
            mat.mainTexture = tex2D[index];
            float aspect = mat.mainTexture.width * 1f / mat.mainTexture.height;
            flowImage.Image_Aspect = aspect;
            if (mat.mainTexture.width > mat.mainTexture.height)
            {
                float x = GetRightScaleSize(mat.mainTexture.width / 54);
                trans.localScale = new Vector3(x, 1, x / aspect);
            }
            else
            {
                float z = GetRightScaleSize(mat.mainTexture.height / 54);
                trans.localScale = new Vector3(z * aspect, 1, z);
            }
            flowImage.isLoadImage = true;
            flowImage.originScale = trans.localScale;
        }
    }

    /// <summary>
    /// Without a USB, or without a FlowImage folder on it, the previous selection stays. An index
    /// beyond the folder count selects null, which makes LoadImageFormDir use built-in textures.
    /// </summary>
    public void UpdateFileDir(int index = 0)
    {
        if (InputManager._Instance.hasUsb)
        {
            flowimagesdir = InputManager._Instance.usbPath + "/FlowImage";
            if (Directory.Exists(flowimagesdir))
            {
                string[] dirs = Directory.GetDirectories(flowimagesdir);
                // Sorting ignoring case gives folder indexes a steady order from one call to the
                // next.
                System.Array.Sort(dirs, System.StringComparer.OrdinalIgnoreCase);
                if (dirs.Length > 0 && index < dirs.Length)
                {
                    flowImageLoadDir = dirs[index];
                }
                else {
                    flowImageLoadDir = null;
                }
                System.Array.Clear(dirNames, 0, dirNames.Length);
                // dirNames is rebuilt in the same order as dirs, so index i names the folder that
                // index i selects.
                dirNames = new string[dirs.Length];
                for (int i = 0; i < dirs.Length; i++)
                {
                    dirNames[i] = Path.GetFileName(dirs[i]);
                }
            }
        }
    }
    public string GetDirNameByIndex(int index)
    {
        // An index at or beyond the folder count throws.
        return dirNames[index];
    }
    public int GetFlowImageDirNum()
    {
        // One ring pair of the ocean tag per picture folder under <usb>/FlowImage, up to the five pairs the ring holds.
        string dir = InputManager._Instance.usbPath + "/FlowImage";
        return InputManager._Instance.hasUsb && Directory.Exists(dir) ? Mathf.Min(Directory.GetDirectories(dir).Length, 5) : 0;
    }

    public string GetLoadImageDir()
    {
        return flowImageLoadDir;
    }

    public Vector3 GetOriginPosById(int id)
    {
        Vector3 viewpos = CameraViewManager._Instance.GetViewPortLeftPos(120 - id);
        viewpos.x = -250;
        viewpos.z = 0;
        return viewpos;
    }

    public IEnumerator LoadNextFlowImage(float sec = -1)
    {
        // -1 means use Spaw_Interanl, 10 s by default.
        if (sec == -1)
        {
            sec = FlowImageMgr._Instance.Spaw_Interanl;
        }
        yield return new WaitForSeconds(sec);
        FlowImageMgr._Instance.LoadOneFlowImage();
    }

    public void UpdateTouchInfoByName(string name, Touch touch)
    {
        // Matches by object name; every photo with that name gets the touch.
        for (int i = 0; i < Flow_Images.Count; i++)
        {
            if (name == Flow_Images[i].name)
            {
                Flow_Images[i].UpdateTouchInfo(touch);
            }
        }
    }
    public void RemoveFinger(int fingerId)
    {
        // Passed to every photo; a photo that does not hold the finger ignores it.
        for (int i = 0; i < Flow_Images.Count; i++)
        {
            Flow_Images[i].RemoveTouchFinger(fingerId);
        }
    }
    public void CheckTag(DeskTagMgr.TagType tagType)
    {
        // Only the ocean tag changes anything here, and it makes every photo visible.
        if (tagType == DeskTagMgr.TagType.OceanTag)
        {
            if (Flow_Images != null)
            {
                for (int i = 0; i < Flow_Images.Count; i++)
                {
                    Flow_Images[i].StateVisiable(true);
                }
            }
        }
    }

    public float GetRightScaleSize(float x)
    {
        // Clamps to scaleSize.x through scaleSize.z; with the defaults, 2 becomes 3, 12 becomes
        // 10, and 6 stays 6.
        if (x < scaleSize.x)
            return scaleSize.x;
        else if (x > scaleSize.z)
            return scaleSize.z;
        else
            return x;
    }
    /// <summary>
    /// Returns false for every finger.
    /// </summary>
    public bool IsFlowImagesFinger(int fingerId)
    {
        return false;
    }
}
