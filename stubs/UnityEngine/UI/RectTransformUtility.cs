// Stand-in for UnityEngine's RectTransformUtility (part of the engine stand-in, see README).
namespace UnityEngine
{
    // Screen <-> rect maths. A null camera means a screen-space overlay canvas, where screen pixels are
    // world units (the ray runs along +z from z = -100); with a camera the screen point is cast through
    // it onto the rect's plane.
    public sealed class RectTransformUtility
    {
        /// <summary>
        /// Only the conversion and containment methods are here; Unity's class also has
        /// PixelAdjustPoint, PixelAdjustRect, FlipLayoutOnAxis, FlipLayoutAxes and
        /// CalculateRelativeRectTransformBounds.
        /// </summary>
        private RectTransformUtility()
        {
        }

        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null)
            {
                return cam.ScreenPointToRay(screenPos);
            }
            return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            return cam.WorldToScreenPoint(worldPoint);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = ScreenPointToRay(cam, screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f)
            {
                return false;
            }
            float dist = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            if (dist <= 0f)
            {
                return false;
            }
            worldPoint = ray.origin + ray.direction * dist;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 worldPoint;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 localPoint;
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint))
            {
                return false;
            }
            return rect.rect.Contains(localPoint);
        }
    }
}
