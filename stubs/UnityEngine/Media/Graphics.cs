// Stand-in for UnityEngine's Graphics (part of the engine stand-in, see README): there is no GPU, so blits draw nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }
}
