/*
 * Abstract base for a ship's movement behaviour. It holds a transform type, the ship's TouchInfo
 * and an execution state that the virtual methods set. GetARandomTarget is the factory
 * ShipController uses to get one.
 */
using UnityEngine;

public abstract class ShipTarget
{
    public enum ExecType
    {
        NONE = 0x0,
        /// <summary>
        /// The execution states are single bits: START is 2, PAUSE is 4 and END is 8.
        /// </summary>
        START = 0x1 << 1,
        PAUSE = 0x1 << 2,
        END = 0x1 << 3
    }

    public enum TransformType
    {
        NONE,
        STAY,
        MOVE,
        ROTATION,
    }

    public ShipTarget.TransformType _TransformType;
    public ResourceMgr.TouchInfo _ShipInfo;

    public ExecType _ExecType;

    public ShipTarget()
    {
        _TransformType = TransformType.NONE;

        _ExecType = ExecType.NONE;
    }

    public virtual void Init()
    {
        _ExecType = ExecType.START;
    }

    public virtual void Update()
    {
        
    }

    public virtual void Start()
    {
        _ExecType = ExecType.START;
    }

    public virtual void End()
    {
        _ExecType = ExecType.NONE;
    }

    public virtual void Pause()
    {
        _ExecType = ExecType.PAUSE;
    }

    public virtual void Restart()
    {
        _ExecType = ExecType.NONE;
    }

    public static ShipTarget GetARandomTarget(ResourceMgr.TouchInfo shipInfo)
    {
        // Random.Range(2, 2) returns 2, which casts to MOVE, so a MoveTarget is always returned
        // and the STAY branch is never reached.
        var randomValue = (TransformType)Random.Range(2, 2);

        ShipTarget target = null;
        if (randomValue == TransformType.MOVE)
        {
            target = new MoveTarget(shipInfo);
        }
        else if (randomValue == TransformType.STAY)
        {

        }
        return target;
    }
}
