// Stand-in for UnityEngine.EventSystems.UIBehaviour (part of the engine stand-in, see README).
namespace UnityEngine.EventSystems
{
    // Base of the UI components: the lifecycle methods are virtual so UI types and their subclasses
    // extend them; core's lifecycle calls them by name.
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour()
        {
        }

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
