// Stand-in for iTween's Visual Path Editor component (iTweenPath): named paths of points.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named list of points. Each enabled iTweenPath registers itself under its lower-cased name;
/// GetPath returns a copy of that path's nodes, or null (with a log line) when no path has it.
/// </summary>
public class iTweenPath : MonoBehaviour
{
    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>();

    public static Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

    private void OnEnable()
    {
        paths[pathName.ToLower()] = this;
    }

    private void OnDisable()
    {
        iTweenPath registered;
        if (paths.TryGetValue(pathName.ToLower(), out registered) && registered == this)
        {
            paths.Remove(pathName.ToLower());
        }
    }

    public static Vector3[] GetPath(string requestedName)
    {
        iTweenPath path;
        if (paths.TryGetValue(requestedName.ToLower(), out path) && path != null)
        {
            return path.nodes.ToArray();
        }
        Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?");
        return null;
    }
}
