/*
 * Runs the loading screen between content scenes. It reads the target from TempStaticSceneMgr as
 * an index and shows the matching background. After a one-second wait it resets the other managers
 * and starts the chosen manager's initialisation. Update then polls that manager's ready check and
 * asks FrameStateMgr to switch to the scene once the check returns true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LordeTra;
using UnityEngine.SceneManagement;

public class TempStaticScene : MonoBehaviour
{
    public int index;
    bool loaded = false;
    bool inited = false;

    public Image[] m_BackGroundImage;

    public string sceneName;

    float m_startTime;
    float m_LoadTimeInternal = 0.5f;

    delegate bool CallBackDelegate();
    CallBackDelegate m_callback = null;


    void Start()
    {
        OceanMainCamera._instace.allCanvas[0].gameObject.SetActive(false);
        loaded = false;
        inited = false;
        sceneName = string.Empty;
        
        index = (int)TempStaticSceneMgr._Instance.tagType;

        // An index past the end of the image array falls back to the first background.
        if(index >= m_BackGroundImage.Length)
        {
            m_BackGroundImage[0].gameObject.SetActive(true);
        }
        else
        {
            m_BackGroundImage[index].gameObject.SetActive(true);
        }
        StartCoroutine(StartInit());
    }

    IEnumerator StartInit()
    {
        // The start time is taken before the one-second wait, so the m_LoadTimeInternal interval
        // checked in Update counts from here, not from when inited is set.
        m_startTime = Time.realtimeSinceStartup;
        yield return new WaitForSeconds(1f);

        PreInitScene();
        inited = true;
    }

    void PreInitScene()
    {
        Debug.Log("对场景进行预处理：" + index);

        InputManager._Instance.UpdateUsbInfo();

        // Indices 0 to 3 select the LordeTraProject, Book, Timeline and WorkingDesk scenes; each
        // branch resets other managers, starts its own and keeps that manager's ready check as
        // m_callback.
        if (index == 0)
        {
            TimelineMgr._Instance.Reset();
            MegaBookMgr._Instance.Reset();
            FormMgr._Instance.Reset();

            sceneName = "LordeTraProject";
            ResourceMgr._Instance.Init(true);
            StartCoroutine(ResourceMgr._Instance.AsynLoadAsset());
            m_callback = ResourceMgr._Instance.isInit;
        }
        else if (index == 1)
        {
            ResourceMgr._Instance.Reset();
            TimelineMgr._Instance.Reset();
            FormMgr._Instance.Reset();
            
            sceneName = "Book";
            MegaBookMgr._Instance.Init();
            m_callback = MegaBookMgr._Instance.isInit;
        }
        else if (index == 2)
        {
            ResourceMgr._Instance.Reset();
            MegaBookMgr._Instance.Reset();
            FormMgr._Instance.Reset();

            sceneName = "Timeline";
            m_callback = TimelineMgr._Instance.isXmlInited;
            TimelineMgr._Instance.Init();
            
        }
        else if (index == 3)
        {
            ResourceMgr._Instance.Reset();
            TimelineMgr._Instance.Reset();

            sceneName = "WorkingDesk";
            FormMgr._Instance.Init();
            m_callback = FormMgr._Instance.IsInit;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!loaded && inited)
        {
            if (Time.realtimeSinceStartup - m_startTime >= m_LoadTimeInternal)
            {
                if (m_callback != null)
                {
                    // The ready check is polled every frame until it returns true, and setting
                    // loaded prevents a second scene change.
                    if (m_callback())
                    {
                        loaded = true;
                        Debug.Log("加载场景：" + sceneName);
                        FrameStateMgr._Instance.ChangeSceneAction(sceneName);
                    }
                }
                else
                {
                    loaded = true;
                    if (sceneName == string.Empty)
                    {
                        sceneName = "LordeTraProject";
                    }
                    FrameStateMgr._Instance.ChangeSceneAction(sceneName);
                }
            }
        }
    }

}
