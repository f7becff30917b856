/*
 * Turns held-mouse input into strokes on content pages after the camera renders. Each frame it
 * hit-tests the mouse against the cached children of m_Content and finds the page under it. It
 * then passes the local point to that page's Painting.UpdateDraw, or ends the stroke with
 * OnMouseUp when the button is released or the page changes. Input is ignored while the form
 * manager reports the settings panel as shown.
 */
using LordeTra;
using LordeTra.Phone;
using System.Collections.Generic;
using UnityEngine;

public class UpdateRaycast : MonoBehaviour
{
    private string curHitPageName;
    private Painting curContentPage;


    public HandleSelectBtn m_handleSelectBtn;
    public GenerateContent m_Content;
    private AndroidJavaClass _androidJavaClass;       //调用java jar
    private AndroidJavaObject _androidJavaObject;

    /// <summary>
    /// m_Content的子物体
    /// </summary>
    private List<RectTransform> m_ChildTrans;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Notes:绘制线条在camera.Render调用，需要在camera绘制的东西之前，所以写在这里Render之后为了保障对象不会被camera渲染到
    /// </summary>
    private void OnPostRender()
    {

        // Children are collected once, on the first render, so pages added under m_Content later
        // are never hit-tested.
        if (m_ChildTrans==null)
        {
            m_ChildTrans = new List<RectTransform>();
            for (int i = 0; i < m_Content.transform.childCount; i++)
            {
                m_ChildTrans.Add(m_Content.transform.GetChild(i) as RectTransform);
            }
        }

        // While the settings panel is open, this takes the release branch, which ends any current
        // stroke.
        if (Input.GetMouseButton(0) && !FormMgr._Instance.isSettingPanelShow)
        {
            RectTransform hitPage = null;

            for (int i = 0; i < m_ChildTrans.Count; i++)
            {
                // The first child in hierarchy order that contains the point wins, so overlapping
                // pages resolve to the earlier sibling.
                if (RectTransformUtility.RectangleContainsScreenPoint(m_ChildTrans[i], Input.mousePosition, Camera.main))
                {
                    hitPage = m_ChildTrans[i];
                    break;
                }
            }

            if (hitPage != null)
            {
                Vector2 localPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(hitPage, Input.mousePosition, Camera.main, out localPos);

                m_handleSelectBtn.ResetBtnStatus();
                Debug.Log(curHitPageName);
                // On the first frame over a different page, only the page is recorded and its
                // OnMouseUp is called. Drawing begins on the next frame, when the names match.
                if (curHitPageName != hitPage.name)
                {
                    curHitPageName = hitPage.name;
                    curContentPage = hitPage.GetComponent<Painting>();
                    if (curContentPage)
                    {
                        curContentPage.OnMouseUp();
                    }

                }
                else
                {
                    if (curContentPage)
                    {
                        curContentPage.UpdateDraw(localPos);
                    }
                }
            }


        }
        else
        {
            // Clearing the name makes the next press count as entering a page afresh.
            curHitPageName = string.Empty;
            if (curContentPage)
            {
                curContentPage.OnMouseUp();
            }
        }

    }



    // Update is called once per frame
    void Update()
    {

    }


}
