// Stand-in for UnityEngine's physics types (part of the engine stand-in, see README): bodies and colliders keep state; there is no simulation; a raycast meets box colliders.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        // No physics scene is simulated: the ray is tested against the boxes of the enabled BoxColliders on
        // active objects, and the nearest hit within maxDistance is returned.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            hitInfo.distance = float.MaxValue;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled)
                {
                    continue;
                }
                // The ray in the box's own space, where the box is centre +- size / 2; t stays the world distance.
                Vector3 o = box.transform.InverseTransformPoint(ray.origin);
                Vector3 d = box.transform.InverseTransformPoint(ray.origin + ray.direction) - o;
                float tMin = 0f;
                float tMax = maxDistance;
                for (int i = 0; i < 3 && tMin <= tMax; i++)
                {
                    float lo = box.center[i] - box.size[i] / 2f;
                    float hi = box.center[i] + box.size[i] / 2f;
                    if (Mathf.Abs(d[i]) < 1e-9f)
                    {
                        tMax = o[i] < lo || o[i] > hi ? -1f : tMax;
                        continue;
                    }
                    float t1 = (lo - o[i]) / d[i];
                    float t2 = (hi - o[i]) / d[i];
                    tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                    tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                }
                if (tMin <= tMax && tMin < hitInfo.distance)
                {
                    hitInfo.collider = box;
                    hitInfo.distance = tMin;
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Collider : Component
    {
        public Collider()
        {
            enabled = true;
        }

        public bool enabled { get; set; }
    }

    public class BoxCollider : Collider
    {
        public BoxCollider()
        {
            size = Vector3.one;
        }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public BoxCollider2D()
        {
            size = Vector2.one;
        }

        public Vector2 size { get; set; }
    }

    public class Collision2D
    {
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        // There is no physics step to wait for, so the body goes there at once.
        public void MovePosition(Vector2 position)
        {
            this.position = position;
        }

        public void WakeUp()
        {
        }
    }
}
