// Stand-in for UnityEngine.UI.GraphicRaycaster (part of the engine stand-in, see README).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Hits the graphics of its canvas. Pointer routing (UIInput) raycasts every canvas whether or not
    // it carries one of these; hits on a canvas that does have one name it as their module.
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        [SerializeField] private bool m_IgnoreReversedGraphics = true;

        protected GraphicRaycaster()
        {
        }

        public bool ignoreReversedGraphics
        {
            get { return m_IgnoreReversedGraphics; }
            set { m_IgnoreReversedGraphics = value; }
        }

        public override Camera eventCamera
        {
            get
            {
                Canvas canvas = GetComponent<Canvas>();
                return canvas != null ? canvas.EventCamera() : null;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null)
            {
                return;
            }
            UIInput.RaycastGraphics(eventData.position, canvas, resultAppendList);
        }
    }
}
