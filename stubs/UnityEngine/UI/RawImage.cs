// Stand-in for UnityEngine.UI.RawImage (part of the engine stand-in, see README).
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        protected RawImage()
        {
        }

        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                if (m_Texture == value)
                {
                    return;
                }
                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public Rect uvRect
        {
            get { return m_UVRect; }
            set
            {
                if (m_UVRect == value)
                {
                    return;
                }
                m_UVRect = value;
                SetVerticesDirty();
            }
        }

        public override Texture mainTexture
        {
            get
            {
                if (m_Texture != null)
                {
                    return m_Texture;
                }
                if (material != null && material.mainTexture != null)
                {
                    return material.mainTexture;
                }
                return Texture2D.whiteTexture;
            }
        }

        // Sizes the rect to the shown part of the texture in pixels.
        public override void SetNativeSize()
        {
            Texture tex = mainTexture;
            if (tex == null)
            {
                return;
            }
            int w = Mathf.RoundToInt(tex.width * uvRect.width);
            int h = Mathf.RoundToInt(tex.height * uvRect.height);
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(w, h);
        }
    }
}
