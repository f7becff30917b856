// Stand-in for UnityEngine.UI's layout components (part of the engine stand-in, see README).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        protected LayoutGroup()
        {
        }
    }

    // Horizontal and vertical groups place their active children after each frame's updates, as the
    // player's layout pass does with its defaults (upper left, no padding, children kept at their
    // sizes): in a row from the group's left edge or a column from its top edge, spacing apart.
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        private void LateUpdate()
        {
            bool vertical = this is VerticalLayoutGroup;
            float at = 0f;
            foreach (Transform t in transform)
            {
                RectTransform child = t as RectTransform;
                if (child == null || !child.gameObject.activeSelf)
                {
                    continue;
                }
                Vector2 size = child.rect.size;
                child.anchorMin = new Vector2(0f, 1f);
                child.anchorMax = new Vector2(0f, 1f);
                child.sizeDelta = size;
                Vector2 offset = vertical ? new Vector2(0f, at) : new Vector2(at, 0f);
                child.anchoredPosition = new Vector2(offset.x + child.pivot.x * size.x, -offset.y - (1f - child.pivot.y) * size.y);
                at += (vertical ? size.y : size.x) + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup()
        {
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup()
        {
        }
    }

    // The grid keeps no cell settings and does not place its children.
    public class GridLayoutGroup : LayoutGroup
    {
        protected GridLayoutGroup()
        {
        }
    }
}
