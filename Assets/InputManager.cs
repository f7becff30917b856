/*
 * Connects the touch table's detection hardware to the scene. MagicTableInterface wraps the PQ
 * Labs detection SDK, and InputManager polls it once per Update call. Detected objects become
 * grass effects, a bottle effect or a phone/car effect through ResourceMgr, and detected tags
 * become DeskTagMgr tags. Ids and tag types seen in earlier frames are kept in grassId and
 * tagTypes and compared with each new frame, so effects whose object or tag has vanished get
 * removed. Init also subscribes to TouchScript pointer events, keeps one PQTouch per finger in
 * PQTouches, re-raises them as TouchesAdded/Updated/Removed and steers ships; ReleaseByMan or the
 * finalizer shuts the SDK down and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using UnityEngine;
using LordeTra;
using TouchScript;
using TouchScript.Behaviors;
using TouchScript.Gestures;
using TouchScript.Gestures.TransformGestures;
using TouchScript.Hit;
using TouchScript.Layers;
using TouchScript.Layers.UI;
using TouchScript.Pointers;
using TouchScript.Utils;
using TouchScript.Utils.Attributes;
using Debug = UnityEngine.Debug;


/// <summary>
/// Magic Table Interface.
/// </summary>
public class MagicTableInterface
{
    //===Actual===
    private PQDetectionSDKTool m_pqDetectionSDKTool = null;   //LordeTraDetectionSDK Interface Class
    /// <summary>
    /// Return code of InitAndRunEx. It keeps the int default 0 until Init runs, so initStatus
    /// already reads true before any connection attempt.
    /// </summary>
    int initRet;
    //------------


    /// <summary>
    /// Status of Init
    /// </summary>
    public bool initStatus
    {
        get
        {
            return initRet == 0;
        }
    }


    /// <summary>
    /// Init hardware
    /// </summary>
    /// <returns></returns>
        public int Init()
    {
        // The SDK tool is created and started on the first call, and again on each later call
        // while the last attempt failed; once started, the stored result is returned.
        if (m_pqDetectionSDKTool == null || initRet != 0)
        {
            m_pqDetectionSDKTool = new PQDetectionSDKTool();
            // Connects to the detection service on the local loopback address, port 53607, in the
            // default data mode.
            initRet = m_pqDetectionSDKTool.InitAndRunEx("127.0.0.1", 53607, GET_DETECTION_DATA_MODE.DEFAULT_MODE, null);
        }
        return initRet;
    }

    /// <summary>
    /// Get platform Info
    /// </summary>
    /// <param name="devicePlatformInfo"></param>
    /// <returns>Success|fail</returns>
    public bool GetPlatFormInfo(ref DEVICE_PLATFORM_INFO devicePlatformInfo)
    {
        // Requires Init to have run first; before that the tool field is null and this call throws
        // a NullReferenceException.
        return m_pqDetectionSDKTool.GetPlatFormInfo(ref devicePlatformInfo);
    }

    /// <summary>
    /// Release Resources 
    /// </summary>
    public void Release()
    {
        // The tool reference is kept after shutdown, so calling Init on this same instance will
        // not start it again; InputManager discards the whole instance instead.
        if (m_pqDetectionSDKTool != null)
            m_pqDetectionSDKTool.ShutdownAndReleaseEx();
    }

    /// <summary>
    /// Query Points
    /// </summary>
    public unsafe int GetObjects(ref List<TagDetail> lTags,ref List<ObjectDetail> lBigPoints, ref ObjectDetail obj)
    {
        DetectionData detectionData = new DetectionData();

        // Outputs are reset before polling, so a failed frame leaves the caller with empty lists
        // and an UNKNOWN obj rather than the previous frame's data.
        lTags.Clear();
        lBigPoints.Clear();
        m_pqDetectionSDKTool.InitObjectDetail(ref obj);
        obj.type = (int)ObjectType.UNKNOWN;

        // Only a zero result counts as a usable frame; any other code is passed back unchanged and
        // the caller skips the frame.
        int result = m_pqDetectionSDKTool.ProcessDetectedFrameEx(ref detectionData);
        if (result == 0)
        {
            for (int i = 0; i < detectionData.tagsCount; i++)
            {
                // Entries with status 2 are left out here and for objects below, so callers only
                // ever receive tags and objects whose status is not 2.
                if (detectionData.tags[i].status != 2) lTags.Add(detectionData.tags[i]);
            }

            for (int i = 0; i < detectionData.objectsCount; i++)
            {
                // A raw type of -1 is mapped to UNKNOWN so it falls into the caller's UNKNOWN
                // case.
                if (detectionData.objects[i].type == -1) // tempory to  ObjectType.UNKNOWN
                {
                    detectionData.objects[i].type = (int)ObjectType.UNKNOWN;
                }

                // obj ends up as the last SMARTPHONE or NHUA_CAR_TYPE2 object in the frame,
                // whatever its status; with none present it keeps the UNKNOWN type set above.
                if (detectionData.objects[i].type == (int)ObjectType.SMARTPHONE || detectionData.objects[i].type == (int)ObjectType.NHUA_CAR_TYPE2)
                    obj = detectionData.objects[i];

                if (detectionData.objects[i].status != 2) lBigPoints.Add(detectionData.objects[i]);
                    
            }
        }
        return result;
    }
}
/// <summary>
/// Input Manager.
/// Using two important techniques:Singleton + Observer
/// </summary>
public class InputManager : SingletonClass<InputManager>
{
    //===Private===
    private bool _inited = false;

    private PlayShoesAnim playShoesAnim;

    public enum Platform
    {
        PC = 1,
        Android = 2,
    }
    private Platform _platform = Platform.PC;                                 //current platform

    public double Small_Dot_Radius = 0.009;
    public double Big_Dot_Radius = 0.015;

    private int _preTouchCount = 0;                                           //pretouch counts
    public float[] tagTypeTime = new float[4];                                //tag persist time

    private AndroidJavaClass _androidJavaClass;                               //Android java class
    private AndroidJavaObject _androidJavaObject;                             //Android java object
    public float _Screen_Factor;                                              //Screen factor

    public string usbPath;
    public bool hasUsb;
    public bool hasBigPoint = false;
    /// <summary>
    /// Created lazily by the first Update, not by Init, and set back to null by ReleaseByMan.
    /// </summary>
    private MagicTableInterface m_magicTableInterface = null;


    /// <summary>
    /// Reused buffers that GetObjects clears and refills on every poll.
    /// </summary>
    private List<ObjectDetail> m_lBigPoints = new List<ObjectDetail>();
    private List<TagDetail> m_lTags = new List<TagDetail>();
    private ObjectDetail m_obj = new ObjectDetail();

    /// <summary>
    /// Live fingers keyed by TouchScript pointer id; an entry is added when a touch pointer is
    /// added and removed on removal or cancel.
    /// </summary>
    private Dictionary<int, PQTouch> PQTouches = new Dictionary<int, PQTouch>();

    private DotType _curDotType = DotType.None;                               //current dot type    
    public enum DotType
    {
        None = 0,
        SmallDot = 1,
        BigDot = 2
    }
    private float _preClickTime = -1;                                         //the prev mouse down time
    UnityEngine.Touch[] _preTouches;                                          //The pre touches

    /// <summary>
    /// Touch Event
    /// </summary>
    public event EventHandler<PQTouchEventArgs> TouchesAdded;
    public event EventHandler<PQTouchEventArgs> TouchesUpdated;
    public event EventHandler<PQTouchEventArgs> TouchesRemoved;

    private bool _alreadyDoubleClick;


    //=============Control Tag=============
    private bool hasCarModel = false;
    private bool hasSpecialModel = false;
    private int specialModelId = -1;
    private int carModelId = -1;
    private ObjectType specialObjectType = ObjectType.UNKNOWN;
    /// <summary>
    /// Ids of big points that currently have an effect; an id is added only after a Contains check,
    /// so the list never holds duplicates.
    /// </summary>
    private List<int> grassId = new List<int>();
    /// <summary>
    /// Tag types currently shown by DeskTagMgr. The type itself is the identity, so two tags of the
    /// same type count as one.
    /// </summary>
    private List<int> tagTypes = new List<int>();

    //======================================

    /// <summary>
    /// Init InputManager.
    /// </summary>
    public void Init()
    {
        // Makes Init run once. Without this guard RegisterTouch would subscribe the handlers again
        // and every touch event would be handled twice.
        if (_inited) return;

        _platform = Platform.PC;
        _curDotType = DotType.None;
        _preTouchCount = 0;

        // platformDPI is twice Screen.dpi, so for any nonzero dpi the factor is 0.5, e.g. 96 / 192
        // = 0.5.
        float platformDPI = Screen.dpi / 0.5f;
        _Screen_Factor = Screen.dpi / platformDPI;

        UpdateUsbInfo();

        RegisterTouch();

        _inited = true;

    }

    public void UpdateUsbInfo()
    {
        // The folder lives under the process working directory. After this method usbPath is that
        // folder and hasUsb is true whether or not the folder existed before.
        string rootPath = Environment.CurrentDirectory + "/LordeTraExt";
        if (!Directory.Exists(rootPath))
        {
            // Subfolders are created only together with a new root; an existing root that lacks a
            // subfolder is left as it is.
            CreateRootPath(rootPath);
        }

        hasUsb = true;
        usbPath = rootPath;

    }

    private void CreateRootPath(string rootPath)
    {
        Directory.CreateDirectory(rootPath);
        string extPath = rootPath + "/Books";
        if (!Directory.Exists(extPath))
        {
            Directory.CreateDirectory(extPath);
        }

        extPath = rootPath + "/Timeline";
        if (!Directory.Exists(extPath))
        {
            Directory.CreateDirectory(extPath);
        }

        extPath = rootPath + "/FlowImage";
        if (!Directory.Exists(extPath))
        {
            Directory.CreateDirectory(extPath);
        }


        extPath = rootPath + "/SmartTable";
        if (!Directory.Exists(extPath))
        {
            Directory.CreateDirectory(extPath);
        }

    }

    public Platform _Platform
    {
        get
        {
            return _platform;
        }
    }

    public MagicTableInterface magictableInterface
    {
        get
        {
            return m_magicTableInterface;
        }
    }



    /// <summary>
    /// Update sensor data and invoke corresponding physical event
    /// </summary>
    public void Update()
    {
        // The SDK is opened on the first Update. If InitAndRunEx failed (the detection service is
        // not running yet), the frame is skipped and the next Update tries again.
        if (m_magicTableInterface == null) //open
        {
            m_magicTableInterface = new MagicTableInterface();
        }
        if (m_magicTableInterface.Init() != 0) return;
        int ret = m_magicTableInterface.GetObjects(ref m_lTags, ref m_lBigPoints, ref m_obj);
        // On a failed poll the whole frame is skipped, so no grass, tag or car effect is added or
        // removed and the last good frame's effects stay.
        if (ret != 0) return;

        //==========LogShow============
        LogShow.log = string.Empty;
        //=============================
        int[] idArray = null;
        int count = 0;
        bool hasShoes = false;

        // Big points drive effects only in the main ocean scene. Elsewhere count stays 0, and
        // ClearGrassPoints then removes every tracked grass effect.
        if (FrameStateMgr._Instance.IsMainOceanScene)
        {
            if (m_lBigPoints != null && m_lBigPoints.Count > 0)
            {

                count = m_lBigPoints.Count;
                // idArray holds this frame's ids in the order of m_lBigPoints so that
                // ClearGrassPoints can tell which tracked ids are gone.
                idArray = new int[count];

                if (playShoesAnim == null)
                {
                    // Looked up once and cached; this requires an OceanMainCamera in the scene,
                    // otherwise the member access throws.
                    playShoesAnim = GameObject.FindObjectOfType<OceanMainCamera>().playShoesAnim;
                }

                for (int i = 0; i < count; i++)
                {
                    ObjectDetail detail = m_lBigPoints[i];
                    ObjectType type = (ObjectType)(detail.type);
                    // Detection coordinates are used as fractions of the screen, with y flipped to
                    // Unity's bottom-up screen space; e.g. cx 0.25 and cy 0.1 on 1920x1080 give
                    // (480, 972).
                    Vector2 pos = new Vector2(detail.cx * Screen.width, (1f - detail.cy) * Screen.height);
                    int id = detail.id;
                    switch (type)
                    {
                        case ObjectType.BOTTLE_0:
                        case ObjectType.BOTTLE_1:
                            // Only the first bottle becomes the special model. While it stays, a
                            // second bottle is still drawn under the first bottle's id and type,
                            // because specialModelId is not replaced.
                            if (!hasSpecialModel)
                            {
                                hasSpecialModel = true;
                                if (!grassId.Contains(id))
                                {
                                    grassId.Add(id);
                                }
                                specialModelId = id;
                                specialObjectType = type;
                            }
                            if (detail.status != 2)
                            {
                                idArray[i] = id;
                            }
                            ResourceMgr._Instance.LoadAllAniamtion(pos, specialModelId, specialObjectType);

                            break;
                        case ObjectType.SMARTPHONE:
                            hasBigPoint = true;
                            if (!grassId.Contains(id))
                            {
                                grassId.Add(id);
                            }
                            // If the special bottle's id now comes back as another type, the
                            // bottle effect is removed before this type's effect starts.
                            if (hasSpecialModel && id == specialModelId)
                            {
                                Debug.Log("酒瓶这一帧unkown了删除了，移除酒瓶特效： id " + id);
                                ResourceMgr._Instance.RemoveCarEffect();
                                hasSpecialModel = false;
                            }
                            if (detail.status != 2)
                            {
                                idArray[i] = id;
                            }
                            // Width and height are scaled to pixels the same way as the position.
                            LordeTra.Phone.Boot.me.rippleEffect.onTouchMove(id, detail.w * Screen.width, detail.h * Screen.height, pos);
                            break;
                        case ObjectType.JUICE_0:
                        case ObjectType.JUICE_1:
                        case ObjectType.NORMAL_CUP_0:
                        case ObjectType.INTERACTOR_TYPE:
                        case ObjectType.UNKNOWN:
                            hasBigPoint = true;
                            if (!grassId.Contains(id))
                            {
                                grassId.Add(id);
                            }
                            if (hasSpecialModel && id == specialModelId)
                            {
                                Debug.Log("酒瓶这一帧unkown了删除了，移除酒瓶特效： id " + id);
                                ResourceMgr._Instance.RemoveCarEffect();
                                hasSpecialModel = false;
                            }
                            if (detail.status != 2)
                            {
                                idArray[i] = id;
                            }
                            ResourceMgr._Instance.LoadAllAniamtion(pos, id, type);

                            break;
                        case ObjectType.SHOE_0:
                        case ObjectType.SHOE_1:
                            hasShoes = true;
                            playShoesAnim.setType(type);
                            playShoesAnim.setLeftOrRight(pos.x < Screen.width / 2 ? 0 : 1);
                            playShoesAnim.setPosition(pos);
                            playShoesAnim.StartRendering();
                            break;
                        default:
                            break;
                    }

                }

            }

        }
        // Runs on every successfully polled frame, including outside the ocean scene, where
        // idArray is null and count is 0.
        ClearGrassPoints(idArray, count);
        if (!hasShoes && playShoesAnim != null && playShoesAnim.shoesType != ObjectType.UNKNOWN)
        {
            playShoesAnim.StopRendering();
        }


        //=================TAG=======================
        if (m_lTags != null)
        {

            int size = m_lTags.Count;
            int[] curTagTypes = new int[size];
            for (int i = 0; i < size; i++)
            {
                TagDetail detail = m_lTags[i];
                DeskTagMgr.TagType type = (DeskTagMgr.TagType)(detail.type);
                Vector2 pos = new Vector2(detail.cx * Screen.width, (1f - detail.cy) * Screen.height);
                int status = detail.status;
                // The tag's type, not a per-tag id, is stored, so the sweep below compares types.
                curTagTypes[i] = detail.type;

                if (status != 2)
                {
                    // LoadOneTag is called on every frame the tag is seen, each time with its
                    // latest position.
                    DeskTagMgr._Instance.LoadOneTag(type, pos);
                    if (!tagTypes.Contains(curTagTypes[i]))
                    {
                        tagTypes.Add(curTagTypes[i]);
                    }

                }
                else
                {
                    if (tagTypes.Contains(curTagTypes[i]))
                    {
                        LogShow.log = "移除事件 移除tag: " + type;
                        DeskTagMgr._Instance.RemoveTag(type);
                        tagTypes.Remove(curTagTypes[i]);
                    }
                }
            }

            //解决删除不掉问题
            if (tagTypes.Count > 0)
            {
                // Any type in tagTypes that is absent from this frame is removed, so a tag still
                // disappears even when no removal status arrived for it. i is stepped back after
                // RemoveAt so the next entry is not skipped; e.g. tagTypes [3, 5] with frame types
                // [5] removes 3 and keeps 5.
                for (int i = 0; i < tagTypes.Count; i++)
                {
                    int tagType = tagTypes[i];
                    bool found = false;
                    for (int j = 0; j < curTagTypes.Length; j++)
                    {
                        if (tagType == curTagTypes[j])
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        LogShow.log = "删除不存在的type， 解决丢帧问题 移除tag: " + tagType;
                        tagTypes.RemoveAt(i);
                        i--;
                        DeskTagMgr._Instance.RemoveTag((DeskTagMgr.TagType)tagType);
                    }
                }
            }
        }

        //===SmartPhone add
        if (!hasSpecialModel)
        {
            // GetObjects resets m_obj to UNKNOWN, so this branch runs only while a phone or car
            // object is in the current frame. The whole block is skipped while a bottle is the
            // special model.
            if (m_obj.type == (int)ObjectType.SMARTPHONE || m_obj.type == (int)ObjectType.NHUA_CAR_TYPE2)
            {
                Vector2 pos = new Vector2(m_obj.cx * Screen.width, (1f - m_obj.cy) * Screen.height);

                ResourceMgr._Instance.LoadAllAniamtion(pos, m_obj.id, (ObjectType)(m_obj.type));
                hasCarModel = true;
                carModelId = m_obj.id;
                LogShow.log += " carType: " + m_obj.type + " Pos" + pos;
            }
            else if (hasCarModel && m_obj.type == (int)ObjectType.UNKNOWN)
            {
                //如果type == unkown则认为车模型删除了，如果不是车的unknow，则不会执行，只是执行之前特效而已
                ResourceMgr._Instance.RemoveCarEffect();
                // The car effect is removed only after a car was shown and m_obj comes back
                // UNKNOWN; the same RemoveCarEffect call also ends the bottle effect elsewhere.
                hasCarModel = false;
            }
        }
    }

    /// <summary>
    /// Compares the tracked grassId list with this frame's ids. With curSize above 0, each tracked
    /// id missing from the first curSize entries of curIds is dropped: the special bottle id
    /// removes the car effect, and any other id calls UpdateGrassRemove. With curSize 0, every
    /// tracked id and the bottle effect are removed; e.g. grassId [4, 7] with curIds [7] removes
    /// only 4.
    /// </summary>
    private void ClearGrassPoints(int[] curIds = null, int curSize = 0)
    {
        if (curSize > 0)
        {
            int trackedId;
            for (int i = 0; i < grassId.Count; i++)
            {
                trackedId = grassId[i];
                bool found = false;
                for (int j = 0; j < curSize; j++)
                {
                    if (trackedId == curIds[j])
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    grassId.RemoveAt(i);
                    // Step back so the element that shifted into slot i is checked too.
                    i--;

                    if (hasSpecialModel && trackedId == specialModelId)
                    {
                        Debug.Log("酒瓶的id这一帧被删除了，移除酒瓶特效： id " + trackedId);
                        ResourceMgr._Instance.RemoveCarEffect();
                        hasSpecialModel = false;
                    }
                    else
                    {
                        ResourceMgr._Instance.UpdateGrassRemove(trackedId);
                    }
                }
            }
        }
        else
        {
            hasBigPoint = false;
            // There is no increment, because each pass removes grassId[0], so the loop ends when
            // the list is empty. Remove finds the right entry because ids are unique.
            for (int i = 0; i < grassId.Count;)
            {
                int trackedId = grassId[i];
                ResourceMgr._Instance.UpdateGrassRemove(trackedId);
                grassId.Remove(trackedId);
            }
            if (hasSpecialModel)
            {
                Debug.Log("一个大点都没有了，移除酒瓶特效");
                ResourceMgr._Instance.RemoveCarEffect();
                hasSpecialModel = false;
            }
        }
    }

#region  Android

    /// <summary>
    /// start Android App with index
    /// </summary>
    /// <param name="index"></param>
    public void StartLanchApp(int index)
    {
        // Gets the current Unity activity through JNI and calls a Java method on it by name; that
        // method must exist on the activity. BroastMessage and SetAndroidSavePath work the same
        // way.
        _androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        _androidJavaObject = _androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        _androidJavaObject.Call("StartLanchApp", index);
    }

    public void StartLanchApp(string packageName)
    {
        // Launches the given file name through the operating system shell.
        Process newProcess = new Process();
        newProcess.StartInfo.UseShellExecute = true;
        newProcess.StartInfo.FileName = packageName;
        newProcess.Start();
    }

    public void SetAndroidSavePath()
    {
        _androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        _androidJavaObject = _androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        _androidJavaObject.Call("SetSavePath", Application.persistentDataPath + "/BottomIcons");
    }

    //=====================Message Notification========================

    /// <summary>
    /// 发送一条提示消息
    /// </summary>
    /// <param name="alertType"></param>
    /// <param name="title"></param>
    /// <param name="content"></param>
    /// <param name="rectTransform"></param>
    public void SetOneMessageToToast(AlertManager.AlertType alertType, string title, string content = "", RectTransform rectTransform = null)
    {
        AlertManager.NoticeInfo noticeInfo = new AlertManager.NoticeInfo(alertType, title, content, rectTransform);
        AlertManager._Instance.CreateOneAlert(noticeInfo);
    }

    /// <summary>
    /// 发送一条提示消息
    /// </summary>
    /// <param name="alertType"></param>
    /// <param name="title"></param>
    /// <param name="content"></param>
    /// <param name="transform"></param>
    public void SetOneMessageToToast(AlertManager.AlertType alertType, string title, string content, Transform transform)
    {
        // A Transform that is not a RectTransform is passed on as null.
        AlertManager.NoticeInfo noticeInfo = new AlertManager.NoticeInfo(alertType, title, content, transform as RectTransform);
        AlertManager._Instance.CreateOneAlert(noticeInfo);
    }

    public void BroastMessage(string msg)
    {
        _androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        _androidJavaObject = _androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        _androidJavaObject.Call("BroadcastMessage", msg);
    }
#endregion

    /// <summary>
    /// After this, the next Update reopens the SDK. Touch handlers stay off, though, because Init
    /// returns early once _inited is set.
    /// </summary>
    public void ReleaseByMan()
    {
        if (m_magicTableInterface != null)
        {
            m_magicTableInterface.Release();
            m_magicTableInterface = null;
        }

        UnRegisterTouch();
    }
    /// <summary>
    /// Destroy once.
    /// </summary>
    ~InputManager()
    {
        // Same steps as ReleaseByMan, run by the garbage collector when the instance is collected.
        if (m_magicTableInterface != null)
        {
            m_magicTableInterface.Release();
            m_magicTableInterface = null;
        }
        UnRegisterTouch();
    }

    #region Touch
    /// <summary>
    /// Subscribes only if a TouchManager exists when Init runs; otherwise this instance never
    /// tracks touches.
    /// </summary>
    private void RegisterTouch()
    {
        if (TouchManager.Instance != null)
        {
            TouchManager.Instance.PointersAdded += pointersAddedHandler;
            TouchManager.Instance.PointersRemoved += pointersRemovedHandler;
            TouchManager.Instance.PointersUpdated += pointersUpdatedHandler;
            TouchManager.Instance.PointersCancelled += pointersCancelledHandler;
        }
    }
    private void UnRegisterTouch()
    {
        if (TouchManager.Instance != null)
        {
            TouchManager.Instance.PointersAdded -= pointersAddedHandler;
            TouchManager.Instance.PointersRemoved -= pointersRemovedHandler;
            TouchManager.Instance.PointersUpdated -= pointersUpdatedHandler;
            TouchManager.Instance.PointersCancelled -= pointersCancelledHandler;
        }
    }
    private void pointersAddedHandler(object sender, PointerEventArgs e)
    {
        int len = e.Pointers.Count;

        for (int i = 0; i < len; ++i)
        {
            Pointer p = e.Pointers[i];
            // Only touch pointers are tracked; mouse, pen and object pointers are ignored.
            if (p.Type == Pointer.PointerType.Touch)
            {
                PQTouch pqTouch = new PQTouch();
                pqTouch.id = p.Id;
                pqTouch.position = p.Position;
                pqTouch.Inter_Phase = PQTouchState.Begin;
                // Dictionary.Add throws if the id is already tracked, so an id has to be removed
                // before TouchScript reuses it.
                PQTouches.Add(p.Id, pqTouch);
                // Fingers belonging to the flow-image view do not steer a ship when pressed.
                if (!FlowImageMgr._Instance.IsFlowImagesFinger(p.Id))
                {
                    ResourceMgr._Instance.UpdateShipInfoByFingerId(p.Id, p.Position);
                }

                if (TouchesAdded != null)
                {
                    TouchesAdded(this, new PQTouchEventArgs(pqTouch));
                }
                TouchClickedMeHandler.HandleClickEvent(p.Position);
            }
        }
    }
    private void pointersRemovedHandler(object sender, PointerEventArgs e)
    {
        int len = e.Pointers.Count;

        for (int i = 0; i < len; ++i)
        {
            Pointer p = e.Pointers[i];
            if (p.Type == Pointer.PointerType.Touch)
            {
                // Untracked ids raise no event, yet NotifyMoveFinger still runs for every touch
                // pointer.
                if (PQTouches.ContainsKey(p.Id))
                {
                    PQTouch pqTouch = PQTouches[p.Id];
                    pqTouch.Inter_Phase = PQTouchState.End;
                    PQTouches[p.Id] = pqTouch;
                    PQTouches.Remove(p.Id);
                    if (TouchesRemoved != null)
                    {
                        TouchesRemoved(this, new PQTouchEventArgs(pqTouch));
                    }
                }
                ResourceMgr._Instance.NotifyMoveFinger(p.Id);
            }
        }
    }
    private void pointersUpdatedHandler(object sender, PointerEventArgs e)
    {
        int len = e.Pointers.Count;

        for (int i = 0; i < len; ++i)
        {
            Pointer p = e.Pointers[i];
            if (p.Type == Pointer.PointerType.Touch)
            {
                if (PQTouches.ContainsKey(p.Id))
                {
                    PQTouch pqTouch = PQTouches[p.Id];
                    pqTouch.Inter_Phase = PQTouchState.Updated;
                    pqTouch.position = p.Position;
                    PQTouches[p.Id] = pqTouch;
                    if (TouchesUpdated != null)
                    {
                        TouchesUpdated(this, new PQTouchEventArgs(pqTouch));
                    }
                }
                // Ship steering is updated for every moving touch, including flow-image fingers
                // that were not sent to a ship on press.
                ResourceMgr._Instance.UpdateShipInfoByFingerId(p.Id, p.Position);
            }
        }
    }
    private void pointersCancelledHandler(object sender, PointerEventArgs e)
    {
        // Cancelled pointers take the same path as removed ones.
        pointersRemovedHandler(sender, e);
    }

    public int touchCount
    {
        get
        {
            return PQTouches.Count;
        }
    }
    public PQTouch GetTouch(int touchId)
    {
        PQTouch t;
        // On a miss, TryGetValue leaves t at the default value of PQTouch, and that is what is
        // returned.
        if (PQTouches.TryGetValue(touchId, out t))
        {
            return t;
        }
        return t;

    }


    #endregion



    #region MouseEvent

    private bool _leftMouseBtnDown = false;
    private bool _rightMouseBtnDown = false;

    public bool leftMouseBtnDown
    {
        get
        {
            return _leftMouseBtnDown;
        }
    }

    public bool rightMouseBtnDown
    {
        get
        {
            return _rightMouseBtnDown;
        }
    }
    #endregion
}
