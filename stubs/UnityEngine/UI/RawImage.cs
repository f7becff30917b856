// Stand-in for UnityEngine.UI.RawImage (part of the engine stand-in, see README).
namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's RawImage, this one has no uvRect property.
    /// </summary>
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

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
    }
}
