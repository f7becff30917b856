/*
 * Lets a UI marker switch between serialized sprites: ChangeShowSprite picks one by index and
 * resizes the Image to that sprite's native size.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LordeTra.Phone
{

    public class SelectLineType : MonoBehaviour
    {
        /// <summary>
        /// 物理坐标
        /// </summary>
        [HideInInspector]
        public RectTransform rectTransform;
        [SerializeField]
        private Sprite[] images;
        private int showIndex;

        private Image m_Image;

        /// <summary>
        /// Fetched on first use, so ChangeShowSprite works even if it is called before this
        /// object's Awake.
        /// </summary>
        public Image image
        {
            get
            {
                if (m_Image == null)
                {
                    m_Image = GetComponent<Image>();
                }
                return m_Image;
            }
        }

        void Awake()
        {
            rectTransform = transform as RectTransform;
        }

        /// <summary>
        /// id must be a valid index into images, or the array access throws.
        /// </summary>
        public void ChangeShowSprite(int id)
        {
            showIndex = id;
            image.sprite = images[showIndex];
            image.SetNativeSize();
        }
    }

}
