// Stand-in for UnityEngine's Font (part of the engine stand-in, see README): a named font asset, no glyphs.
namespace UnityEngine
{
    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }
}
