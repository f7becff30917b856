// Stand-in for the TouchScript plug-in's layers and hit data (TouchLayer, StandardLayer, HitData).
using TouchScript.Layers.UI;
using TouchScript.Pointers;
using UnityEngine;

namespace TouchScript.Hit
{
    public struct HitData
    {
        private Transform target;

        public Transform Target
        {
            get { return target; }
        }

        public HitData(RaycastHitUI value)
        {
            target = value.Target;
        }
    }
}

namespace TouchScript.Layers
{
    public abstract class TouchLayer : MonoBehaviour
    {
        /// <summary>
        /// Finds what the pointer is over in this layer.
        /// </summary>
        public virtual TouchScript.Hit.HitResult Hit(IPointer pointer, out TouchScript.Hit.HitData hit)
        {
            hit = default(TouchScript.Hit.HitData);
            return TouchScript.Hit.HitResult.Miss;
        }
    }

    /// <summary>
    /// Hits the topmost UI graphic under the pointer (see UIRaycaster). Objects that only have
    /// colliders are not hit: the project puts its gestures on UI objects.
    /// </summary>
    public class StandardLayer : TouchLayer
    {
        public override TouchScript.Hit.HitResult Hit(IPointer pointer, out TouchScript.Hit.HitData hit)
        {
            hit = default(TouchScript.Hit.HitData);
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return TouchScript.Hit.HitResult.Miss;
            }
            TouchScript.Hit.RaycastHitUI ui;
            if (UIRaycaster.Raycast(pointer.Position, out ui))
            {
                hit = new TouchScript.Hit.HitData(ui);
                return TouchScript.Hit.HitResult.Hit;
            }
            return TouchScript.Hit.HitResult.Miss;
        }
    }
}

namespace TouchScript.Layers.UI
{
    /// <summary>
    /// The UI hit test: among active, enabled graphics whose rectangle contains the screen point
    /// (seen through their canvas camera, or none for an overlay canvas), the one drawn last wins:
    /// overlay canvases over the others, then later in the hierarchy (children after parents,
    /// later siblings after earlier ones).
    /// </summary>
    internal static class UIRaycaster
    {
        public static bool Raycast(Vector2 screenPosition, out TouchScript.Hit.RaycastHitUI result)
        {
            result = default(TouchScript.Hit.RaycastHitUI);
            UnityEngine.UI.Graphic best = null;
            bool bestOverlay = false;
            int[] bestPath = null;
            UnityEngine.UI.Graphic[] graphics = Object.FindObjectsOfType<UnityEngine.UI.Graphic>();
            for (int i = 0; i < graphics.Length; i++)
            {
                UnityEngine.UI.Graphic graphic = graphics[i];
                if (!graphic.enabled || !graphic.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Canvas canvas = graphic.canvas;
                if (canvas == null)
                {
                    continue;
                }
                bool overlay = canvas.renderMode == RenderMode.ScreenSpaceOverlay;
                Camera camera = overlay ? null : canvas.worldCamera;
                if (!RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, screenPosition, camera))
                {
                    continue;
                }
                int[] path = hierarchyPath(graphic.transform);
                if (best == null || isDrawnLater(overlay, path, bestOverlay, bestPath))
                {
                    best = graphic;
                    bestOverlay = overlay;
                    bestPath = path;
                }
            }
            if (best == null)
            {
                return false;
            }
            result.Target = best.transform;
            result.Graphic = best;
            return true;
        }

        private static int[] hierarchyPath(Transform transform)
        {
            System.Collections.Generic.List<int> path = new System.Collections.Generic.List<int>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                path.Add(t.GetSiblingIndex());
            }
            path.Reverse();
            return path.ToArray();
        }

        private static bool isDrawnLater(bool overlay, int[] path, bool otherOverlay, int[] otherPath)
        {
            if (overlay != otherOverlay)
            {
                return overlay;
            }
            int n = System.Math.Min(path.Length, otherPath.Length);
            for (int i = 0; i < n; i++)
            {
                if (path[i] != otherPath[i])
                {
                    return path[i] > otherPath[i];
                }
            }
            return path.Length > otherPath.Length;
        }
    }
}
