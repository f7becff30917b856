// Stand-in for UnityEngine's CanvasGroup (part of the engine stand-in, see README).
namespace UnityEngine
{
    // interactable and blocksRaycasts are honoured by Selectable and by
    // pointer routing (UIInput) for everything below the group, up to a group that ignores its parents.
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { m_IgnoreParentGroups = value; }
        }

        // Whether every enabled group from t upward allows the property, stopping after a group that
        // ignores its parents.
        internal static bool Allows(Transform t, bool raycasts)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled)
                    {
                        continue;
                    }
                    if (!(raycasts ? g.blocksRaycasts : g.interactable))
                    {
                        return false;
                    }
                    stop |= g.ignoreParentGroups;
                }
                if (stop)
                {
                    return true;
                }
            }
            return true;
        }
    }
}
