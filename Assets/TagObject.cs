/*
 * Plays a tag's ring and buttons. Once the "tagStart" animation is 49% through, it checks the
 * current scene; if the scene matches the tag type, it fades the ring in one sprite pair at a time
 * and then shows that type's button group. FrameStateMgr's scene-loaded event repeats the check,
 * fading in or out. DeskTagMgr holds the selected ring index across tags. DestroyTag fades an open
 * ring out and starts the reverse animation, which Update waits on before destroying the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LordeTra;

public class TagObject : MonoBehaviour
{
    public Animator m_playAnimator;

	bool m_startChecked = false;

	public RectTransform m_ringParentTrans;
	public Button[] m_SelectBtns;
	public RectTransform m_SelectParentTrans;
    public RectTransform m_ChangeBackAndOpenDirTrans;
	public RectTransform m_MidTrans;

    [HideInInspector]
	public DeskTagMgr.TagType m_tagType;

    /// <summary>
    /// True only from the end of a fade-in until a fade-out passes the first pair.
    /// </summary>
    public bool m_OpenFunctionStatus = false;

    private bool m_playReverse = false;
    /// <summary>
    /// Number of ring pairs to fade; the ring needs 2 * playNum children, ten for the default 5,
    /// and zero turns both fades off.
    /// </summary>
    public int playNum = 5;
    /// <summary>
    /// 1-based pair counter; fade-in counts it up and fade-out counts it down.
    /// </summary>
    private int m_curPlayNum = 1;

    enum ShowBtnsType{
        ChangeBack = 1,
        OpenDir
    }

	/// <summary>
	/// 1-based selected pair; pair k is children 2k-2 and 2k-1 of m_ringParentTrans.
	/// </summary>
	int m_SelectIndex = 1;

	void Start()
	{
        m_OpenFunctionStatus = false;
		// Starts from the index last picked on any tag.
		m_SelectIndex = DeskTagMgr._Instance.m_TagObjectSelectIndex;
        FrameStateMgr._Instance.sceneLoadedEvent += OnSceneLoaded;
	}

	/// <summary>
	/// Exactly one group stays active: the select buttons for OceanTag, the change-background and
	/// open-folder group for BookTag, and the middle group for any other type.
	/// </summary>
	void UpdateBtns()
	{
		if(m_tagType == DeskTagMgr.TagType.OceanTag)
		{
			m_SelectParentTrans.gameObject.SetActive(true);
            m_ChangeBackAndOpenDirTrans.gameObject.SetActive(false);
			m_MidTrans.gameObject.SetActive(false);
		}
		else if(m_tagType == DeskTagMgr.TagType.BookTag)
		{
			m_SelectParentTrans.gameObject.SetActive(false);
            m_ChangeBackAndOpenDirTrans.gameObject.SetActive(true);
			m_MidTrans.gameObject.SetActive(false);
		}
		else
		{
			m_SelectParentTrans.gameObject.SetActive(false);
            m_ChangeBackAndOpenDirTrans.gameObject.SetActive(false);
			m_MidTrans.gameObject.SetActive(true);
		}
	}

	public void HandleSelectBtnClick(int index)
	{
		if(m_tagType != DeskTagMgr.TagType.OceanTag)
		{
			return;
		}
		// Reselecting the current pair does nothing. Moving from 2 to 4 puts children 2 and 3 back
		// to half alpha and makes children 6 and 7 opaque.
		if(index != m_SelectIndex)
		{
			//先把原来的半透明度恢复
			Material m1 = m_ringParentTrans.GetChild(2*m_SelectIndex-2).GetComponent<SpriteRenderer>().material;
			Material m2 = m_ringParentTrans.GetChild(2*m_SelectIndex-1).GetComponent<SpriteRenderer>().material;
			m1.color = new Color(1,1,1,0.5f);
			m2.color = new Color(1,1,1,0.5f);

			m_SelectIndex = index;
			Material m3 = m_ringParentTrans.GetChild(2*m_SelectIndex-2).GetComponent<SpriteRenderer>().material;
			Material m4 = m_ringParentTrans.GetChild(2*m_SelectIndex-1).GetComponent<SpriteRenderer>().material;
			m3.color = new Color(1,1,1,1);
			m4.color = new Color(1,1,1,1);
			DeskTagMgr._Instance.m_TagObjectSelectIndex = index;
			FlowImageMgr._Instance.UpdateFileDir(index - 1);
		}
	}

    public void HandleChangeBackAndOpenDirBtn(int index)
    {
        // Index 1 changes the background through the manager for this tag's type; index 2 opens
        // the file browser, for BookTag only; any other index or type is ignored.
        if(index == (int)ShowBtnsType.ChangeBack)
        {
            switch(m_tagType)
            {
                case DeskTagMgr.TagType.BookTag:
                    MegaBookMgr._Instance.HandleChangeBackGround();
                    break;
                case DeskTagMgr.TagType.TimelineTag:
                    TimelineMgr._Instance.HandleChangeBackground();
                    break;
            }
        }
        else if(index == (int)ShowBtnsType.OpenDir)
        {
            if(m_tagType == DeskTagMgr.TagType.BookTag)
            {
                MegaBookMgr._Instance.OpenFileBrowser();
            }
        }
    }

	void Update()
	{
		// m_startChecked makes the scene check run once, on the first frame past 0.49 of the start
		// state.
		if(!m_startChecked)
		{
			AnimatorStateInfo info = m_playAnimator.GetCurrentAnimatorStateInfo(0);
			if(info.IsName("tagStart") && info.normalizedTime >= 0.49f)
			{
				m_startChecked = true;
				CheckFunctionOpen(FrameStateMgr._Instance.GetCurrentSceneName());
			}
		}

		if(m_playReverse)
		{
			AnimatorStateInfo info = m_playAnimator.GetCurrentAnimatorStateInfo(0);
			if(info.IsName("reverse") && info.normalizedTime >= 0.49f)
			{
				m_playReverse = true;
				// DestroyImmediate fires OnDestroy at once, which removes the scene handler.
				DestroyImmediate(gameObject);
			}
		}
	}

    /// <summary>
    /// Each call fades one pair to half alpha and restarts itself after 0.1 s. With playNum 5,
    /// pairs 1 to 5 fade in turn; the sixth call finds 6 &gt; 5, marks the tag open and shows its
    /// buttons.
    /// </summary>
    IEnumerator ExecutePlay(float delay = 0.1f)
    {
        yield return new WaitForSeconds(delay);
        if(playNum != 0)
        {
            if(m_curPlayNum > playNum)
            {
                m_OpenFunctionStatus = true;
                UpdateBtns();
                yield return 0;
            }
            else
            {
                int index = m_curPlayNum * 2;
                Material m1 = m_ringParentTrans.GetChild(index-2).GetComponent<SpriteRenderer>().material;
                Material m2 = m_ringParentTrans.GetChild(index-1).GetComponent<SpriteRenderer>().material;
                m1.color = new Color(1,1,1,0.5f);
                m2.color = new Color(1,1,1,0.5f);
                m_curPlayNum++;
                StartCoroutine(ExecutePlay(0.1f));
            }
        }

    }

    public void CheckWhenInsertUsb()
    {
        // playNum has just been changed by DeskTagMgr.UpdateRingNum. Before the start check nothing
        // is shown yet; an open ring shows the pairs of the new count and clears the others; a ring
        // that had no pairs to open opens now if the scene matches.
        if(!m_startChecked)
        {
            return;
        }
        if(m_OpenFunctionStatus)
        {
            for(int i = 0; i < m_ringParentTrans.childCount; i++)
            {
                SpriteRenderer pair = m_ringParentTrans.GetChild(i).GetComponent<SpriteRenderer>();
                if(pair)
                {
                    pair.material.color = new Color(1,1,1,i < playNum*2 ? 0.5f : 0);
                }
            }
        }
        else
        {
            CheckFunctionOpen(FrameStateMgr._Instance.GetCurrentSceneName());
        }
    }

    void OnSceneLoaded(string sceneName)
    {
        CheckFunctionOpen(sceneName);
    }

	void CheckFunctionOpen(string sceneName)
	{
        // Loading TempScene leaves the ring and buttons as they are.
        if(sceneName == "TempScene")
        {
            return;
        }
		bool isNeedPlayIn = false;
        // A tag opens only in its own scene: OceanTag in LordeTraProject, BookTag in Book and
        // TimelineTag in Timeline; in any other scene an open tag closes.
        if((m_tagType == DeskTagMgr.TagType.OceanTag && sceneName == "LordeTraProject" ||
            (m_tagType == DeskTagMgr.TagType.BookTag && sceneName == "Book" ||
            (m_tagType == DeskTagMgr.TagType.TimelineTag && sceneName == "Timeline"))))
		{
			isNeedPlayIn = true;
		}
		if(isNeedPlayIn)
		{
			if(!m_OpenFunctionStatus)
			{
				PlayIn();
			}
		}
		else
		{
			if(m_OpenFunctionStatus)
			{
				PlayOut();
			}
		}
	}

    public void PlayIn()
    {
        m_curPlayNum = 1;
        StartCoroutine(ExecutePlay(0.20f));
    }

    public void PlayOut()
    {
        m_curPlayNum = playNum;
        StartCoroutine(ExecutePlayOut(0.20f));
    }

    /// <summary>
    /// Hides all button groups at once, then clears one pair per call from last to first, waiting
    /// delay before each. Once the counter drops below 1, the tag is marked closed and the counter
    /// is reset to 1 for the next PlayIn; with destroyObjectWhenFinished the reverse animation
    /// starts too.
    /// </summary>
    IEnumerator ExecutePlayOut(float delay = 0.1f, bool destroyObjectWhenFinished = false)
    {
		if(m_SelectParentTrans.gameObject.activeSelf)
		{
			m_SelectParentTrans.gameObject.SetActive(false);
		}
        if(m_ChangeBackAndOpenDirTrans.gameObject.activeSelf)
        {
            m_ChangeBackAndOpenDirTrans.gameObject.SetActive(false);
        }
		if(m_MidTrans.gameObject.activeSelf)
		{
			m_MidTrans.gameObject.SetActive(false);
		}
        yield return new WaitForSeconds(delay);
        if(playNum != 0)
        {
            if(m_curPlayNum < 1)
            {
                m_OpenFunctionStatus = false;
                m_curPlayNum = 1;
                if(destroyObjectWhenFinished)
                {
                    m_playReverse = true;
                    m_playAnimator.SetBool("PlayReverse", true);
                }
            }
            else
            {
                int index = m_curPlayNum * 2;
                Material m1 = m_ringParentTrans.GetChild(index-2).GetComponent<SpriteRenderer>().sharedMaterial;
                Material m2 = m_ringParentTrans.GetChild(index-1).GetComponent<SpriteRenderer>().sharedMaterial;
                m1.color = new Color(1,1,1,0);
                m2.color = new Color(1,1,1,0);
                m_curPlayNum--;
                StartCoroutine(ExecutePlayOut(delay, destroyObjectWhenFinished));
            }
        }
    }

    public void DestroyTag()
    {
        // A closed tag has no ring to clear, so it reverses at once.
        if(m_OpenFunctionStatus)
        {
            m_curPlayNum = playNum;
            StartCoroutine(ExecutePlayOut(0.1f, true));
        }
        else
        {
            m_playReverse = true;
            m_playAnimator.SetBool("PlayReverse", true);
        }
    }



    void OnDestroy()
    {
        m_curPlayNum = 1;
        m_playReverse = false;
        playNum = 5;
        m_startChecked = false;
        m_OpenFunctionStatus = false;
        // The event belongs to a singleton that outlives this tag, so the handler must be removed
        // here.
        FrameStateMgr._Instance.sceneLoadedEvent -= OnSceneLoaded;
		DeskTagMgr._Instance.RemoveDicTag(m_tagType);
    }
}
