// Stand-in for UnityEngine's Vector3Int (part of the engine stand-in, see README): the code only declares a field of this type.
namespace UnityEngine
{
    public struct Vector3Int
    {
    }
}
