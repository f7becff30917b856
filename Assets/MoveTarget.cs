/*
 * Drives one ship. Without a touch, the ship loops through turning toward a random point in view
 * and then sailing there with iTween; with a touch, it steers toward the finger every frame. Both
 * tweens send the message End to the ship's GameObject when they finish. Start sets START and
 * begins a 4-second turn, End after the turn starts the move and sets END, End after the move sets
 * NONE, and the next Update then picks a new target.
 */
using System;
using UnityEngine;

public class MoveTarget : ShipTarget
{
    private float _time = 0;
    private float _speed = 0;
    private Vector3 _CurPosition;
    private Vector3 _TargetPosition;
    private float _MoveSpeed = 5f;
    private float _endTime = 0;
    private bool _stopTween = false;

    private Camera _camera = null;
    public MoveTarget(ResourceMgr.TouchInfo shipInfo)
    {
        _TransformType = ShipTarget.TransformType.MOVE;
        _ShipInfo = shipInfo;
        _ExecType = ShipTarget.ExecType.NONE;
    }

    public float _Time
    {
        get
        {
            return _time;
        }
        set
        {
            _time = value;
        }
    }

    public float _Speed
    {
        get
        {
            return _speed;
        }
        set
        {
            _speed = value;
        }
    }

    public override void Start()
    {
        if (_ShipInfo == null) return;
        // Ignored unless idle, so a running turn or move is never restarted.
        if (_ExecType != ExecType.NONE) return;
        _CurPosition = _ShipInfo._ship.position;
        _TargetPosition = GetRandomTargetPos();
        _ExecType = ShipTarget.ExecType.START;
        _endTime = Time.realtimeSinceStartup;
        Rotate();
    }

    public void Start(Vector3 target)
    {
        if (_ShipInfo == null) return;
        if (_ExecType != ExecType.NONE) return;
        _CurPosition = _ShipInfo._ship.position;
        _TargetPosition = target;
        _ExecType = ShipTarget.ExecType.START;
        _endTime = Time.realtimeSinceStartup;
        Rotate();
    }

    public override void End()
    {
        _endTime = Time.realtimeSinceStartup;
        if (_ExecType != ExecType.END) // move to  target
        {
            _CurPosition = _ShipInfo._ship.position;
            MoveTo(_TargetPosition);
        }
        else
        {
            _ExecType = ShipTarget.ExecType.NONE;
        }
    }

    private void Rotate()
    {
        Vector3 dir = Vector3.Normalize(_TargetPosition - _CurPosition);
        // The ship's nose is treated as local -X; e.g. a target straight above gives dir (0,1,0)
        // and a z angle of 270.
        Quaternion quat = Quaternion.FromToRotation(Vector3.Normalize(-Vector3.right), dir);
        // Only z is tweened, so the ship turns in the screen plane, always over 4 seconds
        // regardless of the angle.
        iTween.RotateTo(_ShipInfo._ship.gameObject, iTween.Hash("z", quat.eulerAngles.z, "easeType", iTween.EaseType.linear, "time", 4f, "oncomplete", "End", "oncompletetarget", _ShipInfo._ship.gameObject));
    }

    private void MoveTo(Vector3 target)
    {
        // A speed-based tween at 5 units per second, so travel time grows with distance.
        iTween.MoveTo(_ShipInfo._ship.gameObject, iTween.Hash("position", target, "speed", _MoveSpeed, "easeType", iTween.EaseType.linear, "oncomplete", "End", "oncompletetarget", _ShipInfo._ship.gameObject));
        _ExecType = ShipTarget.ExecType.END;
    }

    public override void Update()
    {
        // A paused ship ignores both touches and cruising.
        if (_ExecType == ExecType.PAUSE) return;
        if (_ShipInfo.IsTouch) //touch状态，停止“巡弋”，应该到达点击位置
        {
            // Stops the cruise tween once per touch; _stopTween is cleared when the touch ends, so
            // the next touch stops it again.
            if (!_stopTween)
            {
                iTween.Stop(_ShipInfo._ship.gameObject);
                _ExecType = ShipTarget.ExecType.NONE;
                _stopTween = true;
            }

            Vector3 ViewPoint = _ShipInfo.TouchPosition;
            // z is the distance in front of the camera used by ScreenToWorldPoint.
            ViewPoint.z = 100f;
            _TargetPosition = shipCamera.ScreenToWorldPoint(ViewPoint);
            // Within 1 world unit of the finger, the ship holds still for this frame.
            if ((Vector3.Distance(_ShipInfo._ship.position, _TargetPosition) < 1f))
            {
                _ExecType = ShipTarget.ExecType.NONE;
                return;
            }

            // Translate works in local space, so the ship moves along its nose at 5 units per
            // second.
            _ShipInfo._ship.Translate(-Vector3.right * _MoveSpeed * Time.deltaTime);

            //转向
            Vector3 dir = Vector3.Normalize(_TargetPosition - _ShipInfo._ship.position);//保证速度方向一致
            Quaternion newQuat = Quaternion.FromToRotation(-Vector3.right, dir);//当前方向到目标方向需要旋转的角度
            // Each frame the ship turns a fraction deltaTime*4 of the remaining angle, about 0.067
            // at 60 fps.
            _ShipInfo._ship.rotation = Quaternion.Slerp(_ShipInfo._ship.rotation, newQuat, Time.deltaTime * 4f);
            _ShipInfo._ship.rotation = Quaternion.Euler(0, 0, _ShipInfo._ship.eulerAngles.z); // 只能沿着rote的z轴旋转，清空x、y轴
        }
        else
        {            //position moveing
            _stopTween = false;
            // A touch leaves the state at NONE, so cruising resumes here with a fresh target.
            if (_ExecType == ExecType.NONE) Start();
        }

    }
    private Camera shipCamera
    {
        get
        {
            if (_camera == null)
            {
                // Requires the ship's parent to hold a Canvas; its worldCamera is cached on first
                // use.
                _camera = _ShipInfo._ship.parent.GetComponent<Canvas>().worldCamera;
            }
            return _camera;
        }
    }
    /// <summary>
    /// Pick a target position inside the current camera view.
    /// </summary>
    /// <returns></returns>
    private Vector3 GetRandomTargetPos()
    {
        if (_ShipInfo.IsTouch)
        {
            // Returns the touch position as given, without the screen-to-world conversion used
            // below.
            return _ShipInfo.TouchPosition;
        }

        //find one point in current camera viewport
        Vector3 ViewPoint = CameraViewManager._Instance.GetRangdomValueInView();
        ViewPoint.z = 100f; //camera far-clip

        // Converts the random screen point to a world point 100 units in front of the ship camera.
        ViewPoint = shipCamera.ScreenToWorldPoint(ViewPoint);
        return ViewPoint;
    }

    public override void Pause()
    {
        base.Pause();
        // Also stops any running iTween on the ship so it halts at once.
        iTween.Stop(_ShipInfo._ship.gameObject);
    }
    public override void Restart()
    {
        base.Restart();
    }
}
