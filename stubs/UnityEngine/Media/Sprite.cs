// Stand-in for UnityEngine's Sprite (part of the engine stand-in, see README): a texture region with pivot and bounds.
namespace UnityEngine
{
    public class Sprite : Object
    {
        // For the asset loader: a placeholder sprite over a 1x1 texture.
        internal Sprite() : this(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f), 100f)
        {
        }

        private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pixelsPerUnit = pixelsPerUnit;
            // Unity reports the pivot in pixels from the rect's bottom-left corner.
            this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            border = Vector4.zero;
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }

        // Local-space bounds in world units, centred so that the pivot sits at the origin.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite(texture, rect, pivot, pixelsPerUnit);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
        {
            return new Sprite(texture, rect, pivot, pixelsPerUnit);
        }
    }
}
