/*
 * Drives one ship object by handing its per-frame work to a ShipTarget. Start builds a TouchInfo
 * from the ship's own transform and picks a random target for it. Update then calls that target's
 * Update every frame while _init is true. Disabling the object pauses these updates, and
 * re-enabling resumes them only once a target exists.
 */
using UnityEngine;
using LordeTra;

public class ShipController : MonoBehaviour
{
    Animator _animator;
    public Animator _Animator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }

    string _PlayAnimationName;
    public string _playAnimationName
    {
        get
        {
            return _PlayAnimationName;
        }
    }

    ShipTarget _ShipTarget;
    public ShipTarget shipTarget
    {
        get
        {
            return _ShipTarget;
        }
    }

    public ResourceMgr.TouchInfo _ShipInfo = new ResourceMgr.TouchInfo();

    AnimatorStateInfo _curAnimatorStateInfo;

    bool _init = false;
    public bool _Init
    {
        get
        {
            return _init;
        }
        set
        {
            // Only a change from false to true picks a new random target; assigning the value it
            // already has does nothing.
            if (_init != value)
            {
                if (value)
                {
                    _ShipTarget = ShipTarget.GetARandomTarget(_ShipInfo);
                }
                _init = value;
            }
        }
    }

    void Start()
    {
        // _init is written directly rather than through _Init, so the target is picked exactly
        // once, explicitly, below.
        _init = false;

        _ShipInfo = new ResourceMgr.TouchInfo();
        _ShipInfo.InitFromScene(transform);
        _ShipTarget = ShipTarget.GetARandomTarget(_ShipInfo);

        _init = true;
    }

    void OnDisable()
    {
        _init = false;
    }

    void OnEnable()
    {
        // OnEnable runs before Start on first activation, when no target exists yet, so only later
        // re-enables turn updates back on.
        if(_ShipTarget != null)
        {
            _init = true;
        }
    }

    void Update()
    {
        if (!_init)
        {
            return;
        }

        if (_ShipTarget == null)
        {
            return;
        }

        _ShipTarget.Update();
    }

    void ChangeShipAnimation()
    {
    }

    public void LoadNextShip(float sec)
    {
    }

    public void End()
    {
        if (_ShipTarget != null)
        {
            _ShipTarget.End();
        }
    }
}
