/*
 * Keeps at most one on-screen tag object per tag type, each tied to a scene, plus a matching
 * notice object for each tag while an app launch is held back. LoadOneTag builds a tag from a
 * prefab under a persistent parent and asks for that tag's scene, or only moves a tag that already
 * exists. RemoveTag asks the objects to destroy themselves, and RemoveDicTag drops their
 * dictionary entries. LoadTagNotice holds an app launch while any tag exists and sets
 * m_hasTagNotice, which also blocks scene loads. RemoveDicTag launches the held app once the last
 * tag entry is gone and the notice panel is showing.
 */
using System.Collections.Generic;
using UnityEngine;
using LordeTra;
using LordeTra.Phone;
using System;

public class DeskTagMgr : SingletonClass<DeskTagMgr>
{
    /// <summary>
    /// OceanTag to TimelineTag are the tags LoadOneTag places; None marks a scene name with no tag.
    /// </summary>
    public enum TagType
    {
        OceanTag = 0x0,
        BookTag = 0x1,
        TimelineTag = 0x2,
        None = -1,
    }

    /// <summary>
    /// Found lazily through InitTrans before first use; it supplies the parent transforms for tags
    /// and notices and the notice count text.
    /// </summary>
    private DontDestroyedWhenLoadScene dontDestroyedWhenLoadScene;
    private GameObject m_TagPrefab;
    private GameObject m_tagNoticePrefab;

    /// <summary>
    /// Within this class, keys are added only by LoadOneTag and removed only by RemoveDicTag;
    /// HasTag and TagsNum read its count.
    /// </summary>
    public Dictionary<TagType, TagObject> tagObjsDic = new Dictionary<TagType, TagObject>();

    /// <summary>
    /// Filled by LoadTagNotice, and only for tag types that already have an entry in tagObjsDic.
    /// </summary>
    private Dictionary<TagType, TagNotice> tagNoticeDic = new Dictionary<TagType, TagNotice>();

    /// <summary>
    /// 当前打开的应用，需要打开的应用
    /// </summary>
    private string m_curOpenApp;

    /// <summary>
    /// Set while an app launch is pending; while it is true, LoadSceneByTag does nothing and
    /// LoadOneTag moves notices together with their tags.
    /// </summary>
    public bool m_hasTagNotice;

    public int m_TagObjectSelectIndex = 0x01;

    public int m_TagType;


    /// <summary>
    /// Inits the transform.
    /// </summary> 
    private void InitTrans()
    {
        dontDestroyedWhenLoadScene = GameObject.FindObjectOfType<DontDestroyedWhenLoadScene>();
    }

    /// <summary>
    /// Only acts for the three real tag types, while no car effect is running, and only when
    /// spawnPosTouchId is DEFUALTTOUCHID.
    /// </summary>
    public void LoadOneTag(TagType tagType,Vector2 pos,float angle = 0)
    {
        // The range check rejects None (-1) and any cast value outside 0 to 2.
        if(tagType >= TagType.OceanTag && tagType <= TagType.TimelineTag && !(CarTagMgr.me && CarTagMgr.me.hasCarEffect) && PhoneStateValue.spawnPosTouchId == PhoneStateValue.DEFUALTTOUCHID)
        {
            if(!tagObjsDic.ContainsKey(tagType))
            {
                // Worked out before instantiation so it can be written into the template that the
                // clone copies.
                int playNum = UpdateRingNum(tagType);
                if (dontDestroyedWhenLoadScene == null)
                {
                    InitTrans();
                }
                if (m_TagPrefab)
                {
                    // These fields are set on the prefab's own component before Instantiate, so
                    // the clone starts with them; the values stay on the template for later calls.
                    TagObject tagTemplet = m_TagPrefab.GetComponent<TagObject>();
                    tagTemplet.playNum = playNum;
                    tagTemplet.m_ringParentTrans.anchoredPosition = pos;
                    tagTemplet.m_tagType = tagType;

                    GameObject obj = GameObject.Instantiate(m_TagPrefab, dontDestroyedWhenLoadScene.m_tagResParentTrans);
                    TagObject curObj = obj.GetComponent<TagObject>();
                    tagObjsDic.Add(tagType, curObj);

                    // A scene load is requested only when a tag is first created, never when an
                    // existing one is moved.
                    LoadSceneByTag(tagType);
                }
                else
                {
                    // Loads the prefab and then re-enters with the same arguments, which take the
                    // instantiate branch once m_TagPrefab is set.
                    InitPrefab();
                    LoadOneTag(tagType, pos, angle);
                }
            }
            else
            {
                // An existing tag is only repositioned; its notice follows only while notices are
                // shown.
                tagObjsDic[tagType].m_ringParentTrans.anchoredPosition = pos;
                if(m_hasTagNotice && tagNoticeDic.ContainsKey(tagType))
                {
                    tagNoticeDic[tagType].m_RectTransform.anchoredPosition = pos;
                }
            }
        }
    }


    public void InitPrefab()
    { 
        if (m_TagPrefab == null)
        {  
            m_TagPrefab = Resources.Load<GameObject>("Prefabs/TagRes");
        }

       
    }

    /// <summary>
    /// Leaves both dictionaries untouched; their entries are dropped only by RemoveDicTag.
    /// </summary>
    public void RemoveTag(TagType tagType)
    {
        if (tagObjsDic.ContainsKey(tagType))
        {
            tagObjsDic[tagType].DestroyTag();
        }

        if (tagNoticeDic.ContainsKey(tagType))
        {
            tagNoticeDic[tagType].DestroyTag();
        }
    }

    public void RemoveDicTag(TagType tagType)
    {
        if (tagObjsDic.ContainsKey(tagType))
        {
            tagObjsDic[tagType] = null;
            tagObjsDic.Remove(tagType);
        }

        if(tagNoticeDic.ContainsKey(tagType))
        {
            tagNoticeDic[tagType] = null;
            tagNoticeDic.Remove(tagType);

            // Refreshes the notice text with the number of notices still left.
            dontDestroyedWhenLoadScene.SetNoticeTextInfo(tagNoticeDic.Count);
        }

        // The held app is launched only when the last tag entry is gone and the notice panel is
        // active; the panel is hidden first.
        if(tagObjsDic.Count == 0 && m_hasTagNotice)
        {
            if (dontDestroyedWhenLoadScene == null)
            {
                InitTrans();
            }
            if (dontDestroyedWhenLoadScene.m_tagNoticeTrans.gameObject.activeSelf)
            {
                dontDestroyedWhenLoadScene.m_tagNoticeTrans.gameObject.SetActive(false);

                if (!string.IsNullOrEmpty(m_curOpenApp))
                {
                    // Pending state is cleared before StartLanchApp runs, so any call made back
                    // into this class sees no pending app.
                    string lanchApp = m_curOpenApp;
                    m_curOpenApp = null;
                    m_hasTagNotice = false;
                    InputManager._Instance.StartLanchApp(lanchApp);
                }

            }
        }
    }

    /// <summary>
    /// Gives an empty string for None or any value outside the three tags.
    /// </summary>
    public string GetSceneNameByTag(TagType tagType)
    {
        string sceneName = string.Empty;

        switch(tagType)
        {
            case TagType.OceanTag:
                sceneName = "LordeTraProject";
                break;
            case TagType.BookTag:
                sceneName = "Book";
                break;
            case TagType.TimelineTag:
                sceneName = "Timeline";
                break;
        }

        return sceneName;
    }

    /// <summary>
    /// Returns with no effect while a scene is loading, while in the temp scene, or while a notice
    /// is pending. Both load paths record the tag with TempStaticSceneMgr and then go through
    /// "TempScene"; isForce skips the current-scene check.
    /// </summary>
    public void LoadSceneByTag(TagType tagType,bool isForce  = false)
    {
        if (FrameStateMgr._Instance.IsLoadingScene()  || FrameStateMgr._Instance.IsTempScene || m_hasTagNotice)
        {
            return;
        }

        if(isForce)
        {
            TempStaticSceneMgr._Instance.UpdateLoadingType(tagType);
            FrameStateMgr._Instance.ChangeSceneAction("TempScene");
        }      
        else
        {
            string sceneName = GetSceneNameByTag(tagType);
            // For example, BookTag while "Book" is current shows a toast instead of loading.
            bool isCurrentScene = (sceneName == FrameStateMgr._Instance.GetCurrentSceneName());
            if (!isCurrentScene)
            {
                TempStaticSceneMgr._Instance.UpdateLoadingType(tagType);
                FrameStateMgr._Instance.ChangeSceneAction("TempScene");
            }
            else
            {
                InputManager._Instance.SetOneMessageToToast(AlertManager.AlertType.Weak, "Already in the current scene", string.Empty);
            }


        }

    }

    /// <summary>
    /// The inverse of GetSceneNameByTag; any other name gives None.
    /// </summary>
    public TagType GetTagTypeByString(string str)
    {
        TagType tagType = TagType.None;
        if (str == "LordeTraProject")
        {
            tagType = TagType.OceanTag;
        }
        else if (str == "Book")
        {
            tagType = TagType.BookTag;
        }
        else if (str == "Timeline")
        {
            tagType = TagType.TimelineTag;
        }
        return tagType;
    }

    public TagType GetCurrentTag()
    {
        return GetTagTypeByString(FrameStateMgr._Instance.GetCurrentSceneName());
    }

    public void LoadSceneByTagString(string sceneName)
    {
        TagType tagType = GetTagTypeByString(sceneName);
        if (tagType != TagType.None)
        {
            LoadSceneByTag(tagType);
        }
    }

    /// <summary>
    /// With USB, OceanTag takes the flow-image directory count and other tags take 2; without USB,
    /// OceanTag gives 0 and other tags give 2.
    /// </summary>
    public int UpdateRingNum(TagType tagType)
    {
        int playNum = 0x00;
        if (InputManager._Instance.hasUsb)
        {
            if (tagType == TagType.OceanTag)
            {
                playNum = FlowImageMgr._Instance.GetFlowImageDirNum();
            }
            else 
            {
                playNum = 0x02; 
            }
        }
        else
        {
            if (tagType == TagType.OceanTag)
            {
                playNum = 0x00;
            }
            else
            {
                playNum = 0x02; 
            }
        }
        return playNum;
    }

    /// <summary>
    /// Acts on the current scene's tag, and the ocean case is chosen by IsMainOceanScene rather
    /// than by tag type. Without USB, playNum stays 0 and nothing changes. With USB, a directory
    /// count of 1 is skipped, while 3 is written to the tag and CheckWhenInsertUsb runs.
    /// </summary>
    public void UpdateRingNum()
    {
        //when has usb 
        int playNum = 0;
        if (InputManager._Instance.hasUsb)
        {
            if (FrameStateMgr._Instance.IsMainOceanScene)
            {
                playNum = FlowImageMgr._Instance.GetFlowImageDirNum();
            }
            else 
            {
                playNum = 0x02;
            }
        }

        TagType tagType = GetTagTypeByString(FrameStateMgr._Instance.GetCurrentSceneName());
        if (tagObjsDic.ContainsKey(tagType) && playNum >= 0x02)
        {
            tagObjsDic[tagType].playNum = playNum;
            tagObjsDic[tagType].CheckWhenInsertUsb();
        }
    }

    public bool HasTag
    {
        get
        {
            if(tagObjsDic.Count > 0)
            {
                return true;
            }

            return false;
        }
    }

    public int TagsNum
    {
        get
        {
            return tagObjsDic.Count;
        }
    }

    /// <summary>
    /// Ignored while another app is pending. With no tags, the app launches at once; otherwise the
    /// panel is shown and one notice is made at each tag's ring position, with existing notices
    /// left as they are.
    /// </summary>
    public void LoadTagNotice(string appName)
    {
        if(!string.IsNullOrEmpty(m_curOpenApp))
        {
            return;
        }
        if(tagObjsDic.Count == 0)
        {
            m_curOpenApp = null;
            m_hasTagNotice = false;
            InputManager._Instance.StartLanchApp(appName);
            return;
        }

        m_curOpenApp = appName;
        m_hasTagNotice = true;

        if (dontDestroyedWhenLoadScene == null)
        {
            InitTrans();
        }

        if(!dontDestroyedWhenLoadScene.m_tagNoticeTrans.gameObject.activeSelf)
        {
            dontDestroyedWhenLoadScene.m_tagNoticeTrans.gameObject.SetActive(true);
        }

        foreach (var item in tagObjsDic)
        {
            if (m_tagNoticePrefab == null)
            {
                m_tagNoticePrefab = Resources.Load<GameObject>("Prefabs/TagNoticePrefab");
            }

            if(!tagNoticeDic.ContainsKey(item.Key))
            {
                GameObject obj = GameObject.Instantiate(m_tagNoticePrefab, dontDestroyedWhenLoadScene.m_tagNoticeTrans);
                TagNotice curTagNotice = obj.GetComponent<TagNotice>();
                // If the prefab lacks a TagNotice, the new instance is left without a dictionary
                // entry.
                if (curTagNotice)
                {
                    curTagNotice.m_RectTransform.anchoredPosition = item.Value.m_ringParentTrans.anchoredPosition;

                    tagNoticeDic.Add(item.Key, curTagNotice);
                }
            }
        }

        dontDestroyedWhenLoadScene.SetNoticeTextInfo(tagNoticeDic.Count);
    }

    /// <summary>
    /// Clears the pending app first. Keys are copied to a list because values are reassigned inside
    /// the loop, which would break enumeration of the dictionary's own Keys. The notice panel is
    /// not hidden here.
    /// </summary>
    public void DeleteAllNotice()
    {
        m_curOpenApp = null;
        m_hasTagNotice = false;

        if (tagNoticeDic != null && tagNoticeDic.Count > 0)
        {
            List<TagType> list = new List<TagType>(tagNoticeDic.Keys);
            for (int index = 0; index < list.Count; index++)
            {
                TagType key = list[index];
                TagNotice notice = tagNoticeDic[key];
                if (notice)
                {
                    notice.DestroyTag();
                    tagNoticeDic[key] = null;
                }
            }
        }

        tagNoticeDic.Clear();
    }
}
