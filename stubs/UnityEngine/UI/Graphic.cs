// Stand-in for UnityEngine.UI's Graphic and MaskableGraphic (part of the engine stand-in, see README).
using System;
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // A drawable UI element: keeps its colour, material and texture (nothing is drawn); CrossFade*
    // tweens the CanvasRenderer colour over frames on a coroutine (at once when the duration is 0 or the
    // object is inactive). Raycast answers whether a screen point may hit it, given the Masks and
    // CanvasGroups above it.
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        [NonSerialized] private CanvasRenderer m_CanvasRenderer;
        [NonSerialized] private Coroutine m_Fade;

        protected Graphic()
        {
        }

        public static Material defaultGraphicMaterial
        {
            get { return Canvas.GetDefaultCanvasMaterial(); }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                {
                    return;
                }
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set
            {
                if (m_Material == value)
                {
                    return;
                }
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual Texture mainTexture
        {
            get { return Texture2D.whiteTexture; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null)
                    {
                        m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                    }
                }
                return m_CanvasRenderer;
            }
        }

        // The nearest active and enabled canvas at or above this object.
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // Layout, vertices and material are rebuilt by a renderer only: nothing to do here.
        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
        }

        public virtual void SetVerticesDirty()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetNativeSize()
        {
        }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled)
            {
                return false;
            }
            bool ignoreGroups = false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (Component c in t.GetComponents<Component>())
                {
                    Canvas canvasHere = c as Canvas;
                    // Here the canvas must be active and enabled to end the walk; Unity stops at
                    // any Canvas with overrideSorting.
                    if (canvasHere != null && canvasHere.isActiveAndEnabled && canvasHere.overrideSorting)
                    {
                        stop = true;
                    }
                    // Only Mask and CanvasGroup are checked here; Unity asks every
                    // ICanvasRaycastFilter on the path, such as RectMask2D or Image.
                    Mask mask = c as Mask;
                    if (mask != null && !mask.IsRaycastLocationValid(sp, eventCamera))
                    {
                        return false;
                    }
                    CanvasGroup group = c as CanvasGroup;
                    if (group != null && group.enabled && !ignoreGroups)
                    {
                        if (!group.blocksRaycasts)
                        {
                            return false;
                        }
                        if (group.ignoreParentGroups)
                        {
                            ignoreGroups = true;
                        }
                    }
                }
                if (stop)
                {
                    return true;
                }
            }
            return true;
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha)
            {
                return;
            }
            Color from = canvasRenderer.GetColor();
            StopFade();
            if (from.Equals(targetColor))
            {
                return;
            }
            Color to = targetColor;
            if (!useRGB)
            {
                to.r = from.r;
                to.g = from.g;
                to.b = from.b;
            }
            if (!useAlpha)
            {
                to.a = from.a;
            }
            if (duration <= 0f || !gameObject.activeInHierarchy)
            {
                canvasRenderer.SetColor(to);
                return;
            }
            m_Fade = StartCoroutine(Fade(from, to, duration, ignoreTimeScale));
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // Unity's CrossFadeAlpha targets black with this alpha. The white here changes only
            // the early equality check, since the RGB is kept from the current colour.
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        private void StopFade()
        {
            if (m_Fade != null)
            {
                StopCoroutine(m_Fade);
                m_Fade = null;
            }
        }

        private IEnumerator Fade(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetColor(Color.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            canvasRenderer.SetColor(to);
            m_Fade = null;
        }
    }

    /// <summary>
    /// Adds nothing here; Unity's MaskableGraphic adds masking, stencil and clipping support.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
        protected MaskableGraphic()
        {
        }
    }
}
