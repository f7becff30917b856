/*
 * Starts the app. Awake registers with FrameStateMgr, asks for 3840x2160 full screen, and turns
 * off vsync and queued frames. The first LateUpdate sets up InputManager and loads TempScene. Once
 * a load has set _start, every LateUpdate drives InputManager.Update. Public string methods handle
 * USB insert or removal, toast text and new app packages, and Escape quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TouchScript.Core;

public class FrameworkStart : MonoBehaviour
{

    /// <summary>
    /// Static, so only the first instance of this class is kept across scene loads.
    /// </summary>
    public static bool is_Init = false;
    // Resolution size.
    public Vector2 rectSize = new Vector2(10, 10);

    // Resolution size.
    Vector2 halfRectSize;

    bool _start;

    public bool needUpdateRes = false;

    bool init;

    bool loadFlag = false;

    public Texture m_drawDot;

    AsyncOperation prog = new AsyncOperation();

    public bool isLoadingScene = false;

    void Awake()
    {
        Debug.Log("Frame work start");
        FrameStateMgr._Instance.RegisterGameObject(gameObject);
        Debug.Log("init check");
        FrameStateMgr._Instance.HighResF();
        SetUp();
        Screen.fullScreen = true;
    }
    void SetUp()
    {
        QualitySettings.maxQueuedFrames = 0;
        QualitySettings.vSyncCount = 0;
    }
    /// <summary>
    /// Vsync and frame queueing are set again whenever the window gets focus back.
    /// </summary>
    public void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            SetUp();
        }
    }

    void Start()
    {
        halfRectSize = rectSize / 2;
        _start = false;
        if (!is_Init)
        {
            is_Init = true;
            // DontDestroyOnLoad on a component keeps its whole GameObject when scenes change.
            DontDestroyOnLoad(this);
        }
    }

    IEnumerator LoadMainScene(string sceneName)
    {
        isLoadingScene = true;
        prog = SceneManager.LoadSceneAsync(sceneName);

        yield return prog;

        // The main scene, and only that scene, sets up InputManager and ResourceMgr once loading
        // is done.
        if (prog.isDone && sceneName != "TempScene")
        {
            InputManager._Instance.Init();
            ResourceMgr._Instance.InitPrefab();
            isLoadingScene = false;
        }
        _start = true;
    }
    void LoadMainSceneDirect(string sceneName)
    {
        isLoadingScene = true;
        // The load is not awaited: _start is set at once, and isLoadingScene is cleared later by
        // FrameStateMgr.OnSceneLoaded.
        SceneManager.LoadSceneAsync(sceneName);
        if (sceneName != "TempScene")
        {
            InputManager._Instance.Init();
        }
        _start = true;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Set by FrameStateMgr's resolution methods, so touch input picks up the new screen size
        // one frame later.
        if (needUpdateRes)
        {
            needUpdateRes = false;
            TouchManagerInstance.Instance.UpdateResolution();
        }
        // The very first LateUpdate always loads TempScene.
        if (!loadFlag)
        {
            InputManager._Instance.Init();
            FrameStateMgr._Instance.ChangeSceneAction("TempScene");
            loadFlag = true;
        }
        else if (!init && _start)
        {
            init = true;
        }
        if (init)
        {
            InputManager._Instance.Update();
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    void OnDisable()
    {

    }
    public void ReceiveTouchSize(string parma)
    {
    }

    //Landing from putting in usbstick
    public void GetUsbPath(string usbPath)
    {

        // An empty path means the USB was removed; both branches refresh USB info and the desk
        // ring count.
        if (string.IsNullOrEmpty(usbPath))
        {
            InputManager._Instance.hasUsb = false;
            InputManager._Instance.SetOneMessageToToast(AlertManager.AlertType.Weak, "Pull out!");
            InputManager._Instance.UpdateUsbInfo();
            DeskTagMgr._Instance.UpdateRingNum();
        }
        else
        {
            InputManager._Instance.SetOneMessageToToast(AlertManager.AlertType.Weak, "Insert!");
            InputManager._Instance.UpdateUsbInfo();
            DeskTagMgr._Instance.UpdateRingNum();
        }
    }
    //Copy And Paste Toast
    public void SendMsgToUnity(string msg)
    {
        InputManager._Instance.SetOneMessageToToast(AlertManager.AlertType.Weak, msg,"");
    }
    //apk name & save
    public void GeneratePackageIconFinished(string addAppUrl)
    {
        // The file name without its extension is split on commas, and the second part is passed
        // before the first: "a,b.png" gives ("b", "a"). A name with no comma throws.
        string[] result = System.IO.Path.GetFileNameWithoutExtension(addAppUrl).Split(',');
        AppPackInfo._Instance.SetPackageNameToPrefs(result[1], result[0]);
        AppPackInfo._Instance.AddApp(addAppUrl);
    }

    //Scene Loading
    public void LoadSceneAsyn(string sceneName)
    {
        // Only the main scene uses the coroutine path that waits for the load and sets up
        // ResourceMgr.
        if(sceneName.Equals("LordeTraProject"))
        {
            StartCoroutine(LoadMainScene(sceneName));
        }
        else
        {
            LoadMainSceneDirect(sceneName);
        }
    }

    void OnGUI()
    {
    }
}
