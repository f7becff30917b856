/*
 * Holds the tag type of the scene to load next; UpdateLoadingType sets it, and the loading screen
 * reads it as its index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LordeTra;

public class TempStaticSceneMgr : SingletonClass<TempStaticSceneMgr>
{
    DeskTagMgr.TagType type;

    public DeskTagMgr.TagType tagType
    {
        get
        {
            return type;
        }
    }
     
    public void UpdateLoadingType(DeskTagMgr.TagType tag)
    {
        type = tag;
    }
}
