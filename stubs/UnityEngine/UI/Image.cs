// Stand-in for UnityEngine.UI.Image (part of the engine stand-in, see README).
using System;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        [NonSerialized] private Sprite m_OverrideSprite;

        protected Image()
        {
        }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }
                m_Sprite = value;
                SetAllDirty();
            }
        }

        // Shown instead of sprite while set (Selectable's sprite swap uses it).
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set
            {
                if (m_OverrideSprite == value)
                {
                    return;
                }
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        // Sprite pixels per canvas unit (both 100 by default).
        public float pixelsPerUnit
        {
            get
            {
                float spritePixelsPerUnit = overrideSprite != null ? overrideSprite.pixelsPerUnit : 100f;
                float referencePixelsPerUnit = canvas != null ? canvas.referencePixelsPerUnit : 100f;
                return spritePixelsPerUnit / referencePixelsPerUnit;
            }
        }

        // Sizes the rect to the sprite's pixel size (collapsing the anchors so sizeDelta is the size).
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s == null)
            {
                return;
            }
            float w = s.rect.width / pixelsPerUnit;
            float h = s.rect.height / pixelsPerUnit;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(w, h);
            SetAllDirty();
        }
    }
}
