/*
 * Fills the WorkingDesk content with the chosen form set: one page per sprite that FormMgr loaded,
 * in order from the top down, each 1288 units wide with the height of its image at that width
 * (as FormMgr sums them), showing the form and carrying a Painting so it can be written on. The
 * content's height becomes the pages' total height. UpdateRaycast hit-tests these pages by their
 * distinct names, so the pages must exist before its first render: Start builds them.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenerateContent : MonoBehaviour
{
    private const float pageWidth = 1288;

    void Start()
    {
        Generate();
    }

    /// <summary>
    /// Drops any earlier pages and builds the current ones; nothing is built before FormMgr.Init.
    /// </summary>
    public void Generate()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
        if (!FormMgr._Instance.IsInit())
        {
            return;
        }

        float top = 0;
        for (int i = 0; i < FormMgr._Instance.GetCurrentSpriteCount(); i++)
        {
            Sprite sprite = FormMgr._Instance.GetSpriteByIndex(i);
            // A file that vanished before loading has no sprite and no page.
            if (sprite == null)
            {
                continue;
            }
            float height = Mathf.RoundToInt(pageWidth / (sprite.texture.width * 1f / sprite.texture.height));

            GameObject page = new GameObject("Page" + i, typeof(RectTransform), typeof(Image), typeof(Painting));
            RectTransform pageRect = page.transform as RectTransform;
            pageRect.SetParent(transform, false);
            pageRect.anchorMin = new Vector2(0.5f, 1);
            pageRect.anchorMax = new Vector2(0.5f, 1);
            pageRect.sizeDelta = new Vector2(pageWidth, height);
            pageRect.anchoredPosition = new Vector2(0, -(top + height / 2));
            page.GetComponent<Image>().sprite = sprite;
            top += height;
        }

        RectTransform content = transform as RectTransform;
        content.sizeDelta = new Vector2(content.sizeDelta.x, FormMgr._Instance.GetCurrentTotalHeight());
    }
}
