// Stand-in for UnityEngine's WrapMode (part of the engine stand-in, see README).
namespace UnityEngine
{
    public enum WrapMode
    {
        Loop = 2,
        PingPong = 4
    }
}
