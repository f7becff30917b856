/*
 * Keeps the main scene's display state from one object that other code reaches through _instace. A
 * coroutine polls every half second for a flag file and shows a camera-device tip while the file
 * is missing. Each frame, Update checks for a 3840x2160 screen and fades out a sleep overlay.
 * SetScreenSplash either darkens that overlay or starts its fade back. PushCanves and PopCanvas
 * switch between canvases indexed by CanvasType and keep a history of earlier ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LordeTra;
using LordeTra.Phone;
using TouchScript.Core;
using UnityEngine;
using UnityEngine.UI;

public class OceanMainCamera : MonoBehaviour
{
    /// <summary>
    /// These values index allCanvas, so the array order in the inspector must follow this enum.
    /// </summary>
    public enum CanvasType
    {
        BottonItemCanvas,
        ShoesCanvas,
        CarTagCanvas,
        EffectCanvas
    }
    enum SplashType
    {
        None,
        Bright,
        Dark
    }

    private static OceanMainCamera oceanMain;

    public static OceanMainCamera _instace
    {
        get { return oceanMain; }
    }

    [NonSerialized]
    public bool m_isShowSleepImage = false;
    public GameObject m_SleepImageObj;
    public Image m_SleepImage;
    public PlayShoesAnim playShoesAnim;
    public UnityHookMsg unityHookMsg;

    private bool showResolutionTip = false;
    private bool set4KRes = false;
    private bool resMapPointCheck = false;
    private CanvasType curCanvasType = CanvasType.BottonItemCanvas;
    /// <summary>
    /// Holds earlier canvases, newest last, with no duplicates, because PushCanves removes a
    /// re-pushed type before adding the current one.
    /// </summary>
    private List<CanvasType> preCanvasType = new List<CanvasType>();
    public float m_Speed = 0.3f;
    //扫码摄像头设备
    private bool checkDeviceFlag = false;
    public GameObject cameraDeviceTextTip;
    public Canvas noticeCanvas;//失去扫码设备提醒层
    public RectTransform resoulutionTip;
    public Transform[] allCanvas;
    public CarTagMgr carTagMgr;
    private float time;
    private bool changing;
    private string diviceExsitPath = "/../flag";

    private SplashType splashType = SplashType.Bright;
    private Coroutine splashDark;
    public float m_DarkWaitTime = 3f;
    public int m_DarkStage = 3;
    public static bool is_Init = false;

    void Awake()
    {
        oceanMain = this;
    }



    // Use this for initialization
    void Start()
    {
        // The flag path is resolved against the process working directory. The file's presence is
        // treated as a connected camera device.
        diviceExsitPath = System.Environment.CurrentDirectory + diviceExsitPath;
        StartCoroutine(CheckCameraDeviceWorking());

        m_isShowSleepImage = false;
        splashType = SplashType.Bright;

        unityHookMsg.enabled = false;

        if (!is_Init)
        {
            DontDestroyOnLoad(gameObject);
            is_Init = true;
        }
    }

    IEnumerator CheckCameraDeviceWorking()
    {
        while (Application.isPlaying)
        {
            //透传已开启的App，视频相册，摄像头，指南针
            int id = FrameStateMgr._Instance.GetCurrentSceneId();
            if (id == 1 || id == 2 || id == 3)
            {
                if (!File.Exists(diviceExsitPath))
                {
                    RippleEffect.hasCameraDevice = false;
                    // Forwards a touch-up for spawnPosTouchId to Boot.me's rippleEffect, unless
                    // the id holds DEFUALTTOUCHID.
                    if (PhoneStateValue.spawnPosTouchId != PhoneStateValue.DEFUALTTOUCHID && Boot.me != null)
                    {
                        Boot.me.rippleEffect.onTouchUp(PhoneStateValue.spawnPosTouchId);
                    }
                    // checkDeviceFlag makes the tip appear once per absence. The present branch
                    // acts only after a shown absence, and that is the only place hasCameraDevice
                    // is set back to true.
                    if (!checkDeviceFlag)
                    {
                        checkDeviceFlag = true;
                        cameraDeviceTextTip.SetActive(true);
                    }
                }
                else
                {
                    if (checkDeviceFlag)
                    {
                        cameraDeviceTextTip.SetActive(false);
                        RippleEffect.hasCameraDevice = true;
                        checkDeviceFlag = false;
                    }
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        CheckResolution();

        //突然变亮提示
        if (m_isShowSleepImage && !changing)
        {
            if (!m_SleepImageObj.activeSelf)
            {
                m_SleepImageObj.SetActive(true);
            }
            if (m_SleepImage == null)
            {
                m_SleepImage = m_SleepImageObj.AddComponent<Image>();
            }
            float alpha = m_SleepImage.canvasRenderer.GetAlpha();
            // Fades to transparent over alpha / m_Speed seconds: at full alpha with m_Speed 0.3
            // that is about 3.3 s. Setting changing stops this block from restarting the fade
            // every frame.
            m_SleepImage.CrossFadeAlpha(0, alpha / m_Speed, true);
            changing = true;
        }
        if (changing && m_SleepImage.canvasRenderer.GetAlpha() <= 0.01)
        {
            m_SleepImageObj.SetActive(false);
            m_isShowSleepImage = false;
            changing = false;
            splashType = SplashType.Bright;
        }
    }

    private void CheckResolution()
    {
        //正确分辨率
        if (Screen.width == 3840 && Screen.height == 2160)
        {
            // set4KRes makes HighResF run once per entry into 3840x2160. resMapPointCheck makes
            // UpdateResolution run once per exit from it.
            if (!set4KRes)
            {
                Debug.Log("ocean main first check");
                FrameStateMgr._Instance.HighResF();
                set4KRes = true;
            }

            if (!resMapPointCheck)
            {
                resMapPointCheck = true;
            }
            if (showResolutionTip)
            {
                showResolutionTip = false;
                HideResolutionTip();
            }
        }
        else
        {
            if (resMapPointCheck)
            {
                resMapPointCheck = false;
                TouchManagerInstance.Instance.UpdateResolution();
            }

            if (set4KRes)
            {
                set4KRes = false;
            }
            // Starts a 3 second wait measured in real time. After the tip is shown the flag is
            // cleared, so unless IsHockeyShow is set the wait restarts at once and the tip is
            // reapplied about every 3 s. Returning to 4K while the flag is set hides the tip.
            if (!ResourceMgr._Instance.IsHockeyShow && !showResolutionTip)
            {
                showResolutionTip = true;
                time = Time.realtimeSinceStartup;
            }
            if (showResolutionTip && Time.realtimeSinceStartup - time > 3)
            {
                showResolutionTip = false;
                SetResolutionTip();
            }
        }
    }

    public void SetScreenSplash(string state)
    {
        if (state.Equals("true"))
        {
            // Stopping it cancels any running SplashDark, so it cannot compete with the fade-out
            // that Update starts; the camera-device poll keeps running.
            if (splashDark != null)
            {
                StopCoroutine(splashDark);
            }
            m_isShowSleepImage = true;
            changing = false;
        }
        else if (state.Equals("false") && !m_isShowSleepImage && splashType != SplashType.Dark)
        {
            if (!m_SleepImageObj.activeSelf)
            {
                m_SleepImageObj.SetActive(true);
                m_SleepImage.canvasRenderer.SetAlpha(0);
            }
            splashType = SplashType.Dark;
            if (splashDark != null)
            {
                StopCoroutine(splashDark);
            }
            splashDark = StartCoroutine(SplashDark());
        }
    }

    IEnumerator SplashDark()
    {
        float alpha = m_SleepImage.canvasRenderer.GetAlpha();
        // Each pass fades toward opaque for 1 s, waits 1.1 s and starts a fresh pass. Once alpha
        // reaches 0.98 it snaps alpha to exactly 1.
        if (alpha < 0.98)
        {
            m_SleepImage.CrossFadeAlpha(1, 1.0f, true);
            yield return new WaitForSeconds(1.1f);
            splashDark = StartCoroutine(SplashDark());
        }
        else
        {
            m_SleepImage.canvasRenderer.SetAlpha(1);
        }
    }

    /// <summary>
    /// Example: with BottonItemCanvas current, PushCanves(ShoesCanvas) hides it, makes the history
    /// [BottonItemCanvas] and shows ShoesCanvas. A later PushCanves(BottonItemCanvas) takes it out
    /// of the history, adds ShoesCanvas and shows BottonItemCanvas.
    /// </summary>
    public void PushCanves(CanvasType canvasType)
    {
        if (canvasType == curCanvasType)
        {
            return;
        }

        allCanvas[(int)curCanvasType].gameObject.SetActive(false);
        if (preCanvasType.Contains(canvasType))
        {
            preCanvasType.Remove(canvasType);
        }
        preCanvasType.Add(curCanvasType);
        curCanvasType = canvasType;
        allCanvas[(int)curCanvasType].gameObject.SetActive(true);
    }
    public void PopCanvas(CanvasType canvasType)
    {
        // With an empty history nothing is hidden, so the first canvas can never be popped away.
        // Popping the current canvas restores the newest history entry, while popping any other
        // canvas only drops it from the history.
        if (preCanvasType.Count <= 0)
        {
            return;
        }
        allCanvas[(int)canvasType].gameObject.SetActive(false);
        if (curCanvasType == canvasType)
        {
            curCanvasType = preCanvasType[preCanvasType.Count - 1];
            preCanvasType.Remove(curCanvasType);
        }
        else
        {
            preCanvasType.Remove(canvasType);
        }
        allCanvas[(int)curCanvasType].gameObject.SetActive(true);
    }

    public void ExtCoroutine(Func<IEnumerator> func)
    {
        StartCoroutine(func());
    }

    public void SetResolutionTip()
    {
        if (resoulutionTip == null)
            return;

        if (!noticeCanvas.gameObject.activeSelf)
        {
            noticeCanvas.gameObject.SetActive(true);
        }

        resoulutionTip.gameObject.SetActive(true);
    }
    public void HideResolutionTip()
    {
        if (resoulutionTip == null)
            return;
        resoulutionTip.gameObject.SetActive(false);
        // The canvas is hidden only when it has at most one child, active or not, so other notices
        // parented under it keep it visible.
        if (noticeCanvas.gameObject.activeSelf && noticeCanvas.transform.childCount <= 1)
        {
            noticeCanvas.gameObject.SetActive(false);
        }
    }
}
