/*
 * The weak notice (a toast). It plays in by growing from nothing to full size, then reports to
 * AlertManager through PlayInFinshed so the next queued toast can follow, and removes itself once
 * m_ShowTime seconds have passed. AdjustDestoryTime brings that removal forward when a newer toast
 * appears.
 */
using System.Collections;
using UnityEngine;
using LordeTra;

public class WeakNotice : Notice
{
    public float m_PlayInTime = 0.2f;
    public float m_ShowTime = 2f;

    /// <summary>
    /// Seconds left before removal; it counts down only after the play-in.
    /// </summary>
    private float m_leftTime;
    private bool m_playInFinished = false;
    private bool m_destroying = false;

    void Start()
    {
        m_leftTime = m_ShowTime;
        StartCoroutine(PlayIn());
    }

    IEnumerator PlayIn()
    {
        float time = 0;
        while (time < m_PlayInTime)
        {
            m_RectTransform.localScale = Vector3.one * (time / m_PlayInTime);
            yield return null;
            time += Time.deltaTime;
        }
        m_RectTransform.localScale = Vector3.one;
        m_playInFinished = true;
        AlertManager._Instance.PlayInFinshed(m_RectTransform);
    }

    void Update()
    {
        if (m_playInFinished && !m_destroying)
        {
            m_leftTime -= Time.deltaTime;
            if (m_leftTime <= 0)
            {
                m_destroying = true;
                StartCoroutine(DelayDestory(0));
            }
        }
    }

    /// <summary>
    /// Shortens the time left to delayTime; a notice already closer to its end keeps its own time.
    /// </summary>
    public void AdjustDestoryTime(float delayTime)
    {
        if (delayTime < m_leftTime)
        {
            m_leftTime = delayTime;
        }
    }
}
