// Stand-in for UnityEngine's Camera (part of the engine stand-in, see README): real projection maths, no drawing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float m_FieldOfView = 60f;
        private float m_NearClipPlane = 0.3f;
        private float m_FarClipPlane = 1000f;
        private float m_OrthographicSize = 5f;
        private bool m_Orthographic;
        private float m_Aspect;
        private bool m_AspectSet;
        /// <summary>
        /// m_Rect is only ever read, so in this stub pixelRect always spans the whole screen or
        /// target texture, unlike Unity, where Camera.rect can be set to draw into part of it.
        /// </summary>
        private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        public Camera()
        {
            depth = 0f;
        }

        // The enabled camera tagged "MainCamera" on an active GameObject, or null.
        public static Camera main
        {
            get
            {
                foreach (Camera cam in Object.FindObjectsOfType<Camera>())
                {
                    if (cam.isActiveAndEnabled && cam.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
            }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        // Width over height of the pixel rectangle unless set explicitly (then fixed).
        public float aspect
        {
            get
            {
                if (m_AspectSet)
                {
                    return m_Aspect;
                }
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set
            {
                m_Aspect = value;
                m_AspectSet = true;
            }
        }

        // Renders nothing: there is no device. Kept so callers can run.
        public void Render()
        {
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight;
            float halfWidth;
            if (m_Orthographic)
            {
                halfHeight = m_OrthographicSize;
                halfWidth = halfHeight * aspect;
            }
            else
            {
                // Perspective: the half-extents grow with the depth along the camera's forward axis.
                float tanHalf = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
                halfHeight = tanHalf * local.z;
                halfWidth = halfHeight * aspect;
            }
            return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight;
            if (m_Orthographic)
            {
                halfHeight = m_OrthographicSize;
            }
            else
            {
                halfHeight = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
            }
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        // Screen pixels, origin bottom-left; z is the depth in world units along the camera's forward axis.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 direction = m_Orthographic ? transform.forward : (origin - transform.position).normalized;
            return new Ray(origin, direction);
        }

        // The ray starts on the near plane and goes through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }
}
