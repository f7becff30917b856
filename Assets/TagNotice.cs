/*
 * A tag marker that lazily caches its RectTransform and can remove its own object at once with
 * DestroyImmediate, rather than at the end of the frame.
 */
using UnityEngine;
using UnityEngine.UI;
using LordeTra;

public class TagNotice : MonoBehaviour
{
    RectTransform m_recttransform;
    public RectTransform m_RectTransform
    {
        get
        {
            if (m_recttransform == null)
            {
                m_recttransform = GetComponent<RectTransform>();
            }
            return m_recttransform;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    public void DestroyTag()
    {
        if (gameObject)
        {
            DestroyImmediate(gameObject);
        }
    }
}
