// Stand-in for UnityEngine's physics types (part of the engine stand-in, see README): bodies and colliders keep state; there is no simulation, so casts hit nothing.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        // No physics scene is simulated, so nothing is hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class Collider : Component
    {
        public Collider()
        {
            enabled = true;
        }

        public bool enabled { get; set; }
        public bool isTrigger { get; set; }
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
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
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
