/*
 * A singleton that tracks the current scene and reacts to each scene load. FrameworkStart
 * registers its object, which hooks OnSceneLoaded to SceneManager.sceneLoaded. Scene changes go
 * from ChangeSceneAction to FrameworkStart.LoadSceneAsyn. Each load clears the loading flag,
 * records the scene name and build index, and loads the common bundle. For the main ocean scene it
 * also restores the saved sea-bottom picture or video, sets up the ocean material and starts
 * FlowImageMgr. Only then is sceneLoadedEvent raised. The resolution methods set the screen size
 * and flag FrameworkStart to refresh touch resolution in its next LateUpdate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LordeTra;

public class FrameStateMgr : SingletonClass<FrameStateMgr>
{
    public delegate void SceneLoaded(string name);
    public event SceneLoaded sceneLoadedEvent;

    private GameObject Attach_Obj;
    private FrameworkStart framwork;
    private string m_curscenename;
    private int m_currentsceneid = -1;
    private bool isMainOceanScene = false;
    public bool IsMainOceanScene { get { return isMainOceanScene; } }
    private bool isTempScene = false;
    public bool IsTempScene { get { return isTempScene; } }

    /// <summary>
    /// Only the first registration counts, so the sceneLoaded handler is added once.
    /// </summary>
    public void RegisterGameObject(GameObject obj)
    {
        if (Attach_Obj == null)
        {
            Attach_Obj = obj;
            framwork = Attach_Obj.GetComponent<FrameworkStart>();
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
    }
    /// <summary>
    /// RegisterGameObject must have run first; until then framwork is null.
    /// </summary>
    public void ChangeSceneAction(string sceneName)
    {
        framwork.LoadSceneAsyn(sceneName);
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        framwork.isLoadingScene = false;
        m_curscenename = scene.name;
        m_currentsceneid = scene.buildIndex;

        // The first canvas is switched on after every scene load.
        OceanMainCamera._instace.allCanvas[0].gameObject.SetActive(true);
        AssetBundleMgr._Instance.LoadBundle("lordetra.common", true);
        if (m_curscenename.Equals("LordeTraProject"))
        {
            isMainOceanScene = true;
            LordeTra.Phone.FaPaiMgr.me.reset_image_event = "all";
            AssetBundleMgr._Instance.LoadBundle("lordetra.tablesetting", true);

            // The saved key holds either a video file name or a texture asset name in the
            // table-setting bundle.
            string selectImage = PlayerPrefs.GetString("SelectSeaBottom");
            if (!string.IsNullOrEmpty(selectImage))
            {
                // A video selection counts as loaded once a SeaBottomMedia takes it; without one, the material is
                // reset to background0 and the saved key is deleted.
                var loadedstate = 0;
                if (selectImage.EndsWith(".mp4") || selectImage.EndsWith(".avi"))
                {
                    SeaBottomMedia seaBottomMedia = GameObject.FindObjectOfType<SeaBottomMedia>();
                    if (seaBottomMedia)
                    {
                        seaBottomMedia.SetMedia(selectImage);
                        seaBottomMedia.enabled = true;
                        loadedstate = 1;
                    }
                }
                else
                {
                    Material bottomMat = Resources.Load<Material>("oceanMaterials/SeaBottom");
                    if (bottomMat)
                    {
                        bottomMat.mainTexture = AssetBundleMgr._Instance.LoadAssetFromBundle<Texture>("lordetra.tablesetting", selectImage);

                        // A texture missing from the bundle counts as not loaded.
                        loadedstate = (bottomMat.mainTexture == null ? 0 : 1);
                    }
                }
                // Any selection that did not load falls back to background0, and the saved key is
                // deleted so the next load skips it.
                if (loadedstate == 0)
                {
                    var mat = Resources.Load<Material>("oceanMaterials/SeaBottom");
                    mat.mainTexture = Resources.Load<Texture>("oceanMaterials/background0");
                    PlayerPrefs.DeleteKey("SelectSeaBottom");
                }
            }
            else
            {
                Debug.Log("没有存档加载内置");
                Material mat = Resources.Load<Material>("oceanMaterials/SeaBottom");
                mat.mainTexture = Resources.Load<Texture>("oceanMaterials/background0");
            }

            Ocean ocean = GameObject.FindObjectOfType<Ocean>();
            if (ocean && ocean.material)
            {
                ocean.material.SetInt("_UpdateBumpUV", 1);
            }
            // Init must come before StartLoad, because it creates the photo list and chooses the
            // USB folder.
            FlowImageMgr._Instance.Init();
            FlowImageMgr._Instance.StartLoad();
        }
        else
        {
            isMainOceanScene = false;
        }
        if (m_curscenename == "TempScene")
        {
            isTempScene = true;
        }
        else
        {
            isTempScene = false;
        }

        // Subscribers run only after the scene name, id and flags above are set.
        if (sceneLoadedEvent != null)
        {
            sceneLoadedEvent(scene.name);
        }
    }

    public string GetCurrentSceneName()
    {
        return m_curscenename;
    }

    public bool IsLoadingScene()
    {
        return framwork.isLoadingScene;
    }

    public int GetCurrentSceneId()
    {
        return m_currentsceneid;
    }
    public void LowResF()
    {
        // The F variants request full screen; the others request windowed mode.
        Screen.SetResolution(1920, 1080, true);
        framwork.needUpdateRes = true;
    }
    public void LowRes()
    {
        Screen.SetResolution(1920, 1080, false);
        framwork.needUpdateRes = true;
    }
    public void HighResF()
    {
        Screen.SetResolution(3840, 2160, true);
        framwork.needUpdateRes = true;
    }
    public void HighRes()
    {
        Screen.SetResolution(3840, 2160, false);
        framwork.needUpdateRes = true;
    }
}
