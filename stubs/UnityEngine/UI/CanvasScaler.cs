// Stand-in for UnityEngine.UI.CanvasScaler (part of the engine stand-in, see README).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Sets its root canvas's scaleFactor every frame from the screen size as Unity's does: a constant
    // factor, the reference resolution matched by width or height (or expanded/shrunk), or the
    // screen's DPI over 72 points per inch.
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] protected float m_ScaleFactor = 1f;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] protected float m_MatchWidthOrHeight;
        [SerializeField] protected float m_FallbackScreenDPI = 96f;

        protected CanvasScaler()
        {
        }

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
        public ScreenMatchMode screenMatchMode { get { return m_ScreenMatchMode; } set { m_ScreenMatchMode = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            Handle();
        }

        protected virtual void Update()
        {
            Handle();
        }

        protected virtual void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace)
            {
                return;
            }
            float scale = m_ScaleFactor;
            float pixelsPerUnit = m_ReferencePixelsPerUnit;
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize)
            {
                scale = ScreenSizeScale(new Vector2(Screen.width, Screen.height));
            }
            else if (m_UiScaleMode == ScaleMode.ConstantPhysicalSize)
            {
                float dpi = Screen.dpi > 0f ? Screen.dpi : m_FallbackScreenDPI;
                scale = dpi / 72f;
                pixelsPerUnit = m_ReferencePixelsPerUnit * 72f / 96f;
            }
            canvas.referencePixelsPerUnit = pixelsPerUnit;
            if (canvas.scaleFactor != scale)
            {
                canvas.scaleFactor = scale;
            }
        }

        private float ScreenSizeScale(Vector2 screen)
        {
            if (m_ReferenceResolution.x <= 0f || m_ReferenceResolution.y <= 0f || screen.x <= 0f || screen.y <= 0f)
            {
                return 1f;
            }
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.Expand:
                    return Mathf.Min(screen.x / m_ReferenceResolution.x, screen.y / m_ReferenceResolution.y);
                case ScreenMatchMode.Shrink:
                    return Mathf.Max(screen.x / m_ReferenceResolution.x, screen.y / m_ReferenceResolution.y);
                default:
                    // Interpolates in log2 space so that widths and heights weigh alike.
                    float logWidth = Mathf.Log(screen.x / m_ReferenceResolution.x, 2f);
                    float logHeight = Mathf.Log(screen.y / m_ReferenceResolution.y, 2f);
                    return Mathf.Pow(2f, Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight));
            }
        }
    }
}
