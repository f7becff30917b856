/*
 * Lets a WorkingDesk page be written on. The ink lies on its own texture over the page's form
 * image, one texel per page unit, shown by an "Ink" RawImage child made on the first stroke.
 * UpdateDraw marks the ink from the last point to the new one with FormMgr's current pen: dots as
 * wide as the pen, in its colour. In eraser mode that colour is transparent, so the eraser clears
 * ink and leaves the form as it is. OnMouseUp ends the stroke.
 */
using UnityEngine;
using UnityEngine.UI;

public class Painting : MonoBehaviour
{
    /// <summary>
    /// Pen widths are in world units; the forms' sprites have 100 pixels per unit.
    /// </summary>
    private const float pixelsPerUnit = 100f;

    private RawImage m_InkImage;
    private Texture2D m_InkTexture;
    private Vector2 m_lastPoint;
    private bool m_isDrawing = false;

    /// <summary>
    /// localPos is a point in the page's own rect, as UpdateRaycast gets it from the mouse.
    /// </summary>
    public void UpdateDraw(Vector2 localPos)
    {
        FormMgr.Pen pen = FormMgr._Instance.m_curPen;
        if (pen == null)
        {
            return;
        }
        if (m_InkTexture == null && !CreateInk())
        {
            return;
        }
        Rect rect = (transform as RectTransform).rect;
        Vector2 point = new Vector2((localPos.x - rect.xMin) * m_InkTexture.width / rect.width,
            (localPos.y - rect.yMin) * m_InkTexture.height / rect.height);
        float radius = Mathf.Max(1f, pen.GetPenWidth() * pixelsPerUnit / 2);
        Color color = pen.GetCurPenColor();

        // Dots half a radius apart from the last point to this one make an unbroken line.
        Vector2 from = m_isDrawing ? m_lastPoint : point;
        int steps = Mathf.Max(1, Mathf.RoundToInt(Vector2.Distance(from, point) / (radius / 2)));
        for (int i = 0; i <= steps; i++)
        {
            DrawDot(from + (point - from) * (i * 1f / steps), radius, color);
        }
        m_InkTexture.Apply();

        m_lastPoint = point;
        m_isDrawing = true;
    }

    public void OnMouseUp()
    {
        m_isDrawing = false;
    }

    void OnDestroy()
    {
        if (m_InkTexture != null)
        {
            Destroy(m_InkTexture);
        }
    }

    private void DrawDot(Vector2 center, float radius, Color color)
    {
        int minX = Mathf.Max(0, (int)(center.x - radius));
        int maxX = Mathf.Min(m_InkTexture.width - 1, (int)(center.x + radius));
        int minY = Mathf.Max(0, (int)(center.y - radius));
        int maxY = Mathf.Min(m_InkTexture.height - 1, (int)(center.y + radius));
        for (int x = minX; x <= maxX; x++)
        {
            for (int y = minY; y <= maxY; y++)
            {
                float dx = x + 0.5f - center.x;
                float dy = y + 0.5f - center.y;
                if (dx * dx + dy * dy <= radius * radius)
                {
                    m_InkTexture.SetPixel(x, y, color);
                }
            }
        }
    }

    /// <summary>
    /// Makes the clear ink texture at the page's size and the child that shows it over the page.
    /// Returns false for a page with no area.
    /// </summary>
    private bool CreateInk()
    {
        Rect rect = (transform as RectTransform).rect;
        int width = Mathf.RoundToInt(rect.width);
        int height = Mathf.RoundToInt(rect.height);
        if (width <= 0 || height <= 0)
        {
            return false;
        }
        m_InkTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        m_InkTexture.SetPixels(new Color[width * height]);
        m_InkTexture.Apply();

        GameObject ink = new GameObject("Ink", typeof(RectTransform), typeof(RawImage));
        RectTransform inkRect = ink.transform as RectTransform;
        inkRect.SetParent(transform, false);
        inkRect.anchorMin = Vector2.zero;
        inkRect.anchorMax = Vector2.one;
        inkRect.sizeDelta = Vector2.zero;
        inkRect.anchoredPosition = Vector2.zero;
        m_InkImage = ink.GetComponent<RawImage>();
        m_InkImage.raycastTarget = false;
        m_InkImage.texture = m_InkTexture;
        return true;
    }
}
