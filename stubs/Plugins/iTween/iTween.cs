// Stand-in for the iTween plug-in: the tweens the project launches (move, scale, rotate, color, value, shake).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each tween is an iTween component added to the object it animates. It waits "delay" seconds,
/// reads its start values, then each Update advances by Time.deltaTime over "time" seconds (or
/// distance / "speed"), applies the eased value, sends "onupdate" and, at the end, "oncomplete"
/// (by SendMessage to the "...target" object, default the tweened object, with the "...params"
/// value; ValueTo sends the current value to onupdate). Hash keys are case-insensitive, as iTween
/// lower-cases them. A newly started move/scale/rotate/color/shake stops a running tween of the
/// same kind on that object.
/// </summary>
public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only two of iTween's ease types exist here, so another name given as a string, such as
    /// "easeInOutQuad", falls back in Setup instead of easing as iTween would.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeOutExpo
    }

    /// <summary>
    /// iTween's loop value (1) is absent, so "loop" given as a string parses to none here and the
    /// tween stops after one run, where iTween would restart it.
    /// </summary>
    public enum LoopType
    {
        none,
        pingPong = 2
    }

    private Hashtable args;
    private string type;
    private string method;
    private string tweenName;
    private EaseType easeType;
    private LoopType loopType;
    private float time;
    private float delay;
    private float runningTime;
    private bool started;
    private bool stopped;
    private bool reverse;
    private bool isLocal;

    private Vector3 fromVector;
    private Vector3 toVector;
    private object fromValue;
    private object toValue;
    private Vector3[] path;
    private List<Renderer> renderers;
    private List<Color> fromColors;
    private Color toColor;

    #region Launchers

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length; i += 2)
        {
            table.Add(args[i], args[i + 1]);
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "to");
    }

    public static void MoveAdd(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "add");
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "scale", "to");
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate", "to");
    }

    public static void ColorTo(GameObject target, Color color, float time)
    {
        Launch(target, Hash("color", color, "time", time), "color", "to");
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        Launch(target, args, "value", "");
    }

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Hash("amount", amount, "time", time), "shake", "position");
    }

    /// <summary>
    /// Stops and removes every tween on the object.
    /// </summary>
    public static void Stop(GameObject target)
    {
        iTween[] tweens = target.GetComponents<iTween>();
        for (int i = 0; i < tweens.Length; i++)
        {
            tweens[i].Dispose();
        }
    }

    public static void Stop(GameObject target, bool includechildren)
    {
        Stop(target);
        if (includechildren)
        {
            Transform parent = target.transform;
            for (int i = 0; i < parent.childCount; i++)
            {
                Stop(parent.GetChild(i).gameObject, true);
            }
        }
    }

    /// <summary>
    /// Stops the tweens on the object that were launched with that "name".
    /// </summary>
    public static void StopByName(GameObject target, string name)
    {
        iTween[] tweens = target.GetComponents<iTween>();
        for (int i = 0; i < tweens.Length; i++)
        {
            if (tweens[i].tweenName == name)
            {
                tweens[i].Dispose();
            }
        }
    }

    private static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        // A null target or null args, which Hash returns for an odd count, does nothing here;
        // iTween cleans the arguments and adds the component without these checks, so it throws.
        if (target == null || args == null)
        {
            return;
        }
        args = CleanArgs(args);
        iTween tween = target.AddComponent<iTween>();
        tween.Setup(args, type, method);
    }

    /// <summary>
    /// Lower-cases the keys and turns int and double values into float, as iTween does.
    /// </summary>
    private static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable clean = new Hashtable(args.Count);
        foreach (DictionaryEntry entry in args)
        {
            object value = entry.Value;
            if (value is int)
            {
                value = (float)(int)value;
            }
            else if (value is double)
            {
                value = (float)(double)value;
            }
            clean[entry.Key.ToString().ToLower()] = value;
        }
        return clean;
    }

    #endregion

    #region Tween life

    private void Setup(Hashtable args, string type, string method)
    {
        this.args = args;
        this.type = type;
        this.method = method;
        tweenName = args.Contains("name") ? (string)args["name"] : null;
        time = args.Contains("time") ? (float)args["time"] : 1f;
        delay = args.Contains("delay") ? (float)args["delay"] : 0f;
        isLocal = args.Contains("islocal") && (bool)args["islocal"];
        easeType = EaseType.easeOutExpo;
        if (args.Contains("easetype"))
        {
            object ease = args["easetype"];
            // An unknown ease name falls back to linear silently here; iTween logs a warning and
            // uses its default, easeOutExpo.
            easeType = ease is EaseType ? (EaseType)ease : ParseEnum(ease.ToString(), EaseType.linear);
        }
        loopType = LoopType.none;
        if (args.Contains("looptype"))
        {
            object loop = args["looptype"];
            loopType = loop is LoopType ? (LoopType)loop : ParseEnum(loop.ToString(), LoopType.none);
        }
        if (type == "value")
        {
            fromValue = args["from"];
            toValue = args["to"];
        }
    }

    private static T ParseEnum<T>(string text, T fallback) where T : struct
    {
        T value;
        return Enum.TryParse(text, true, out value) ? value : fallback;
    }

    private void Update()
    {
        if (stopped || args == null)
        {
            return;
        }
        if (!started)
        {
            delay -= Time.deltaTime;
            if (delay > 0f)
            {
                return;
            }
            TweenStart();
            if (stopped)
            {
                return;
            }
        }

        runningTime += Time.deltaTime;
        bool done = runningTime >= time;
        float percentage = done ? 1f : runningTime / time;
        Apply(reverse ? 1f - percentage : percentage, done);
        CallBack("onupdate");
        if (done && !stopped)
        {
            TweenComplete();
        }
    }

    private void TweenStart()
    {
        started = true;
        ConflictCheck();
        CallBack("onstart");
        GenerateTargets();
    }

    private void TweenComplete()
    {
        if (loopType == LoopType.none)
        {
            Dispose();
        }
        else
        {
            runningTime = 0f;
            if (loopType == LoopType.pingPong)
            {
                reverse = !reverse;
            }
        }
        CallBack("oncomplete");
    }

    private void ConflictCheck()
    {
        if (type == "value")
        {
            return;
        }
        iTween[] tweens = GetComponents<iTween>();
        for (int i = 0; i < tweens.Length; i++)
        {
            iTween other = tweens[i];
            // The older running tween of the same kind is always stopped here; iTween first
            // compares arguments and, when every one matches, disposes the new tween and keeps the
            // running one.
            if (other != this && other.started && !other.stopped && other.type == type && other.method == method)
            {
                other.Dispose();
            }
        }
    }

    private void Dispose()
    {
        stopped = true;
        Destroy(this);
    }

    private void CallBack(string callbackType)
    {
        if (!args.Contains(callbackType) || stopped && callbackType != "oncomplete")
        {
            return;
        }
        string function = args[callbackType] as string;
        if (function == null)
        {
            Debug.LogError("iTween Error: Callback method references must be passed as a String!");
            return;
        }
        GameObject target = args.Contains(callbackType + "target") ? (GameObject)args[callbackType + "target"] : gameObject;
        if (target == null)
        {
            return;
        }
        object parameter = args.Contains(callbackType + "params") ? args[callbackType + "params"] : null;
        if (type == "value" && callbackType == "onupdate")
        {
            parameter = currentValue;
        }
        target.SendMessage(function, parameter, SendMessageOptions.DontRequireReceiver);
    }

    #endregion

    #region Targets and application

    private object currentValue;

    private void GenerateTargets()
    {
        Transform t = transform;
        switch (type)
        {
            case "move":
                fromVector = isLocal ? t.localPosition : t.position;
                if (method == "add")
                {
                    Vector3 amount = ReadVector("amount", Vector3.zero);
                    Space space = args.Contains("space") ? (Space)args["space"] : Space.Self;
                    toVector = fromVector + (space == Space.World || isLocal ? amount : t.rotation * amount);
                }
                else if (args.Contains("path"))
                {
                    BuildPath(fromVector);
                }
                else
                {
                    toVector = ReadVector("position", fromVector);
                }
                if (args.Contains("speed"))
                {
                    float distance = path != null ? PathLength(path) : Vector3.Distance(fromVector, toVector);
                    time = distance / (float)args["speed"];
                }
                break;
            case "scale":
                fromVector = t.localScale;
                toVector = ReadVector("scale", fromVector);
                break;
            case "rotate":
                fromVector = isLocal ? t.localRotation.eulerAngles : t.rotation.eulerAngles;
                toVector = ReadVector("rotation", fromVector);
                // Each angle turns the short way round, as iTween's clerp does.
                toVector = new Vector3(ShortAngle(fromVector.x, toVector.x), ShortAngle(fromVector.y, toVector.y), ShortAngle(fromVector.z, toVector.z));
                break;
            case "shake":
                fromVector = isLocal ? t.localPosition : t.position;
                toVector = ReadVector("amount", Vector3.zero);
                break;
            case "color":
                toColor = args.Contains("color") ? (Color)args["color"] : Color.white;
                renderers = new List<Renderer>();
                fromColors = new List<Color>();
                bool children = !args.Contains("includechildren") || (bool)args["includechildren"];
                Renderer[] found = children ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>();
                for (int i = 0; i < found.Length; i++)
                {
                    renderers.Add(found[i]);
                    fromColors.Add(found[i].material.color);
                }
                break;
        }
    }

    /// <summary>
    /// A Vector3 (or a Transform's matching value) under key, else the x/y/z keys over the fallback.
    /// </summary>
    private Vector3 ReadVector(string key, Vector3 fallback)
    {
        Vector3 value = fallback;
        if (args.Contains(key))
        {
            object raw = args[key];
            if (raw is Transform)
            {
                Transform other = (Transform)raw;
                if (type == "scale")
                {
                    return other.localScale;
                }
                if (type == "rotate")
                {
                    return isLocal ? other.localRotation.eulerAngles : other.rotation.eulerAngles;
                }
                return isLocal ? other.localPosition : other.position;
            }
            return (Vector3)raw;
        }
        if (args.Contains("x"))
        {
            value.x = (float)args["x"];
        }
        if (args.Contains("y"))
        {
            value.y = (float)args["y"];
        }
        if (args.Contains("z"))
        {
            value.z = (float)args["z"];
        }
        return value;
    }

    private void Apply(float percentage, bool done)
    {
        float e = done && !reverse ? 1f : (done ? 0f : Ease(percentage));
        Transform t = transform;
        switch (type)
        {
            case "move":
                Vector3 position;
                if (path != null)
                {
                    position = PathPoint(e);
                    if (args.Contains("orienttopath") && (bool)args["orienttopath"])
                    {
                        float lookAhead = args.Contains("lookahead") ? (float)args["lookahead"] : 0.05f;
                        Vector3 ahead = PathPoint(Mathf.Clamp01(e + lookAhead));
                        if (ahead != position)
                        {
                            t.LookAt(isLocal && t.parent != null ? t.parent.TransformPoint(ahead) : ahead);
                        }
                    }
                }
                else
                {
                    position = fromVector + (toVector - fromVector) * e;
                }
                SetPosition(position);
                break;
            case "scale":
                t.localScale = fromVector + (toVector - fromVector) * e;
                break;
            case "rotate":
                Vector3 angles = fromVector + (toVector - fromVector) * e;
                if (isLocal)
                {
                    t.localRotation = Quaternion.Euler(angles);
                }
                else
                {
                    t.rotation = Quaternion.Euler(angles);
                }
                break;
            case "shake":
                if (done)
                {
                    SetPosition(fromVector);
                }
                else
                {
                    float fade = 1f - percentage;
                    Vector3 shake = new Vector3(
                        UnityEngine.Random.Range(-toVector.x * fade, toVector.x * fade),
                        UnityEngine.Random.Range(-toVector.y * fade, toVector.y * fade),
                        UnityEngine.Random.Range(-toVector.z * fade, toVector.z * fade));
                    SetPosition(fromVector + shake);
                }
                break;
            case "color":
                for (int i = 0; i < renderers.Count; i++)
                {
                    if (renderers[i] != null)
                    {
                        Color a = fromColors[i];
                        renderers[i].material.color = new Color(
                            a.r + (toColor.r - a.r) * e,
                            a.g + (toColor.g - a.g) * e,
                            a.b + (toColor.b - a.b) * e,
                            a.a + (toColor.a - a.a) * e);
                    }
                }
                break;
            case "value":
                currentValue = Interpolate(fromValue, toValue, e);
                break;
        }
    }

    private void SetPosition(Vector3 position)
    {
        if (isLocal)
        {
            transform.localPosition = position;
        }
        else
        {
            transform.position = position;
        }
    }

    private static object Interpolate(object from, object to, float e)
    {
        if (from is float)
        {
            float a = (float)from;
            return a + ((float)to - a) * e;
        }
        if (from is Vector2)
        {
            Vector2 a = (Vector2)from;
            return a + ((Vector2)to - a) * e;
        }
        if (from is Vector3)
        {
            Vector3 a = (Vector3)from;
            return a + ((Vector3)to - a) * e;
        }
        if (from is Color)
        {
            Color a = (Color)from;
            Color b = (Color)to;
            return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
        }
        if (from is Rect)
        {
            Rect a = (Rect)from;
            Rect b = (Rect)to;
            return new Rect(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.width + (b.width - a.width) * e, a.height + (b.height - a.height) * e);
        }
        return to;
    }

    private float Ease(float t)
    {
        switch (easeType)
        {
            case EaseType.easeOutExpo:
                return 1f - (float)Math.Pow(2.0, -10.0 * t);
            default:
                return t;
        }
    }

    private static float ShortAngle(float from, float to)
    {
        float diff = (to - from) % 360f;
        if (diff > 180f)
        {
            diff -= 360f;
        }
        else if (diff < -180f)
        {
            diff += 360f;
        }
        return from + diff;
    }

    #endregion

    #region Path

    /// <summary>
    /// The path nodes (Vector3[] or Transform[]), starting from the current position unless
    /// "movetopath" is false, with one extra control point at each end for the Catmull-Rom spline.
    /// </summary>
    private void BuildPath(Vector3 current)
    {
        List<Vector3> nodes = new List<Vector3>();
        object raw = args["path"];
        if (raw is Transform[])
        {
            Transform[] transforms = (Transform[])raw;
            for (int i = 0; i < transforms.Length; i++)
            {
                nodes.Add(isLocal ? transforms[i].localPosition : transforms[i].position);
            }
        }
        else if (raw is Vector3[])
        {
            nodes.AddRange((Vector3[])raw);
        }
        if (nodes.Count == 0)
        {
            Debug.LogError("iTween Error: the path holds no points.");
            Dispose();
            return;
        }
        bool moveToPath = !args.Contains("movetopath") || (bool)args["movetopath"];
        if (moveToPath && nodes[0] != current)
        {
            nodes.Insert(0, current);
        }
        if (nodes.Count == 1)
        {
            nodes.Add(nodes[0]);
        }
        path = new Vector3[nodes.Count + 2];
        for (int i = 0; i < nodes.Count; i++)
        {
            path[i + 1] = nodes[i];
        }
        path[0] = nodes[0] + (nodes[0] - nodes[1]);
        path[path.Length - 1] = nodes[nodes.Count - 1] + (nodes[nodes.Count - 1] - nodes[nodes.Count - 2]);
    }

    private Vector3 PathPoint(float t)
    {
        int sections = path.Length - 3;
        int index = Math.Min((int)Math.Floor(t * sections), sections - 1);
        float u = t * sections - index;
        Vector3 a = path[index];
        Vector3 b = path[index + 1];
        Vector3 c = path[index + 2];
        Vector3 d = path[index + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    private static float PathLength(Vector3[] controlPoints)
    {
        float length = 0f;
        for (int i = 1; i < controlPoints.Length - 2; i++)
        {
            length += Vector3.Distance(controlPoints[i], controlPoints[i + 1]);
        }
        return length;
    }

    #endregion
}
