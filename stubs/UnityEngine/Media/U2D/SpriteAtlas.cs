// Stand-in for UnityEngine.U2D (part of the engine stand-in, see README): the namespace is imported by the code; no member is used.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        // For the asset loader.
        internal SpriteAtlas()
        {
        }
    }
}
