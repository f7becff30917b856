/*
 * Shared project types: an effect contract keyed by id, touch and status state enums, score
 * direction, a puck state record, and the left-click setting categories.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public interface IPQNormalEffect
{
    void Dispose(int id);
    void Load(int id, Vector3 pos);
    void Switch();
}

public enum PQTouchState : int
{
    Begin,
    Updated,
    Cancel,
    End
}

public enum ScoreAddDir
{
    Left,
    Right
}

/// <summary>
/// A sequential layout only orders the fields. RectTransform and Rigidbody2D are object references,
/// so the struct is used as managed data, not passed to native code.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Hockey
{
    public RectTransform rectTransform;
    public Vector2 startPos;
    public bool collision;
    public Rigidbody2D rigidbody;

    public bool isControlled;
    public float controlledTime;
    public float lastControlledTime;
    public Vector2 lastScrPos;
}


/// <summary>
/// Numbering starts at 1, and None is 6, so a default-initialised value (0) matches no named
/// member.
/// </summary>
public enum LeftClickSettingType
{
    General =1,
    Tabletop =2,
    Timeline =3,
    ObjectDetection = 4,
    PhoneIdentify=5,

    None=6
};

public enum FourierDirection : int
{
    Forward = 1,
    Backward = -1
}

[System.Serializable]
public enum MegaBookAxis : int
{
    X = 0,
    Y = 1,
    Z = 2
}

public enum Status : int
{
    STATUS_DOWN = 0,
    STATUS_MOVE = 1,
    STATUS_UP = 2
}
