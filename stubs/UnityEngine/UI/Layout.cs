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

    // A horizontal group places its active children after each frame's updates, as the player's
    // layout pass does with its defaults (upper left, no padding, children kept at their sizes): in a
    // row from the group's left edge, spacing apart.
    public class HorizontalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        protected HorizontalLayoutGroup()
        {
        }

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        private void LateUpdate()
        {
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
                child.anchoredPosition = new Vector2(at + child.pivot.x * size.x, -(1f - child.pivot.y) * size.y);
                at += size.x + m_Spacing;
            }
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
