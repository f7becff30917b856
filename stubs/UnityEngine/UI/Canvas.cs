// Stand-in for UnityEngine's Canvas and RenderMode (part of the engine stand-in, see README).
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    // A root canvas in a screen-space mode drives its own RectTransform as Unity's does: the size of
    // the screen (or of its camera's pixel rect) divided by scaleFactor, placed at the screen (overlay:
    // screen pixels are world units) or planeDistance in front of worldCamera, filling its view.
    // Nested canvases take renderMode and worldCamera from their root.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private static Material s_DefaultMaterial;

        [SerializeField] private RenderMode m_RenderMode;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private int m_SortingOrder;

        public RenderMode renderMode
        {
            get { return isRootCanvas ? m_RenderMode : rootCanvas.renderMode; }
            set
            {
                m_RenderMode = value;
                UpdateRootRect();
            }
        }

        public Camera worldCamera
        {
            get { return isRootCanvas ? m_Camera : rootCanvas.worldCamera; }
            set
            {
                m_Camera = value;
                UpdateRootRect();
            }
        }

        public float referencePixelsPerUnit
        {
            get { return m_ReferencePixelsPerUnit; }
            set { m_ReferencePixelsPerUnit = value; }
        }

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public bool isRootCanvas
        {
            get { return ParentCanvas() == null; }
        }

        // The outermost canvas above this one (itself when it is a root).
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Canvas c = ParentCanvas(); c != null; c = c.ParentCanvas())
                {
                    root = c;
                }
                return root;
            }
        }

        public static Material GetDefaultCanvasMaterial()
        {
            if (s_DefaultMaterial == null)
            {
                s_DefaultMaterial = new Material(Shader.Find("UI/Default"));
                s_DefaultMaterial.name = "Default UI Material";
            }
            return s_DefaultMaterial;
        }

        // The enabled canvas nearest above this one, or null.
        private Canvas ParentCanvas()
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && c.enabled)
                {
                    return c;
                }
            }
            return null;
        }

        // The camera that maps screen points to this canvas: null for overlay (screen = world).
        internal Camera EventCamera()
        {
            RenderMode mode = renderMode;
            if (mode == RenderMode.ScreenSpaceOverlay || (mode == RenderMode.ScreenSpaceCamera && worldCamera == null))
            {
                return null;
            }
            return worldCamera != null ? worldCamera : Camera.main;
        }

        internal void UpdateRootRect()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || !isRootCanvas || m_RenderMode == RenderMode.WorldSpace)
            {
                return;
            }
            float scale = m_ScaleFactor > 0f ? m_ScaleFactor : 1f;
            Camera cam = m_RenderMode == RenderMode.ScreenSpaceCamera ? m_Camera : null;
            Vector2 pixels = cam != null ? cam.pixelRect.size : new Vector2(Screen.width, Screen.height);
            Vector2 size = pixels / scale;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = size;
            if (cam == null)
            {
                rt.rotation = Quaternion.identity;
                rt.localScale = new Vector3(scale, scale, scale);
                rt.position = new Vector3(pixels.x / 2f, pixels.y / 2f, 0f);
                return;
            }
            Transform ct = cam.transform;
            float viewHeight = cam.orthographic
                ? 2f * cam.orthographicSize
                : 2f * m_PlaneDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float unit = size.y > 0f ? viewHeight / size.y : 1f;
            rt.rotation = ct.rotation;
            rt.localScale = new Vector3(unit, unit, unit);
            rt.position = ct.position + ct.forward * m_PlaneDistance;
        }

        private void OnEnable()
        {
            UpdateRootRect();
        }

        private void Update()
        {
            UpdateRootRect();
        }
    }
}
