// Stand-in for UnityEngine.UI.Mask (part of the engine stand-in, see README).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Nothing is clipped in drawing, but pointers only reach graphics below the mask inside its rect.
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        protected Mask()
        {
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled)
            {
                return true;
            }
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
        }
    }
}
