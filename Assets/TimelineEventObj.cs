/*
 * Fills one event card from TimelineMgr's event list and, on click, opens a detail panel for that
 * event unless one is already showing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class TimelineEventObj : MonoBehaviour
{
    [System.NonSerialized]
    public int indexInEvents;


    public Image m_smallImage;
    public Text m_time;
    public Text m_briefTitle;


    TimelineMgr.TimelineEvent timelineEvent;
    void Start()
    {
       
    }

    public void LoadRightPeer()
    {
        timelineEvent = TimelineMgr._Instance.all_events[indexInEvents];
        // The en-us culture keeps month names in English on any system; the first three letters
        // give text such as "Mar, " followed by the year.
        string timeTitle = timelineEvent.time.ToString("MMMM", new CultureInfo("en-us")).Substring(0, 3);
        m_time.text = timeTitle + ", " + timelineEvent.time.Year;
        m_briefTitle.text = timelineEvent.m_briefTitle;
        m_smallImage.sprite = timelineEvent.m_smallSprite;
    }

    public void HandleBtnClick()
    {
        // The shared flag allows one detail panel at a time; it is raised only after a panel has
        // been filled.
        if(!TimelineMgr._Instance.m_isShowDetailPanel)
        {
            GameObject panelPrefab = Resources.Load<GameObject>("Prefabs/DetailPanelPrefab");
            // Parents the panel under the first Timelime in the scene and uses the event cached by
            // LoadRightPeer.
            GameObject detailPanelObj = GameObject.Instantiate<GameObject>(panelPrefab, GameObject.FindObjectOfType<Timelime>().transform);
            ShowDetailPanel panel = detailPanelObj.GetComponent<ShowDetailPanel>();
            if(panel != null)
            {
            string timeTitle = timelineEvent.time.ToString("MMMM", new CultureInfo("en-us")).Substring(0, 3);
                panel.m_time.text = timeTitle + ", " + timelineEvent.time.Year;
                // Shows the first detail image, so each event needs at least one.
                panel.m_detailImg.sprite = timelineEvent.m_detailSprites[0];
                panel.m_briefText.text = timelineEvent.m_briefTitle;
                panel.m_desText.text = timelineEvent.m_briefDes;
                panel.m_AllSprite = timelineEvent.m_detailSprites;
                panel.cur_index = 0;

                TimelineMgr._Instance.m_isShowDetailPanel = true;
                panel.UpdateBtnStatus();
            }
        }
    }

    void Update()
    {
    }
}
