/*
 * Holds the shared state of a touch-driven ocean scene behind one lazily created instance: ship
 * touch records, dolphin controllers, and one spawned effect object for each finger id.
 * LoadAllAniamtion takes each touch position and object type and decides whether to spawn, move,
 * replace or drop that finger's object, using addAnima to create it. UpdateGrassRemove clears the
 * finger's object when the touch ends. Car, bottle and cup effects share the m_isBlockingEffect
 * flag with the hockey effect, so only one of them starts at a time. Init and AsynLoadAsset must
 * both finish before isInit reports true, and Reset clears the flags so both can run again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LordeTra;
using LordeTra.Phone;

public class ResourceMgr
{

    private static ResourceMgr _me;
    /// <summary>
    /// Creates the single instance on first read; every later read returns that same object.
    /// </summary>
    public static ResourceMgr _Instance
    {
        get
        {
            if (_me == null)
            {
                _me = new ResourceMgr();
            }
            return _me;
        }
    }

    //car effect related
    public CarTagMgr carTagMgr;
    /// <summary>
    /// Set only by ShowHockey and HideHockey; while true, addAnima starts no car or bottle effect
    /// and no cup effect.
    /// </summary>
    bool isHockeyShowing;
    /// <summary>
    /// Shared lock between effects: set when a car, bottle or cup effect starts and when hockey
    /// starts. ShowHockey does nothing while it is set.
    /// </summary>
    bool m_isBlockingEffect = false;

    /// <summary>
    /// Writes here skip the hockey checks. Setting it from outside changes whether ShowHockey can
    /// start and whether HideHockey acts.
    /// </summary>
    public bool IsBlockingEffect
    {
        get
        {
            return m_isBlockingEffect;
        }
        set
        {
            m_isBlockingEffect = value;
        }
    }

    public bool IsHockeyShow
    {
        get
        {
            return isHockeyShowing;
        }
    }
    /// <summary>
    /// Recomputed in LoadShip as camera y minus the new ship's y. For example, a camera at y 100
    /// and a ship at y 0 give 100. ControlDolphin uses it as screen-to-world depth.
    /// </summary>
    public float _ZDistance;  //The distance between camera and the ships
    bool _IsInited = false;
    public bool _AsynFinish = false;
    /// <summary>
    /// GetClipName draws an index from this array's length and reads the name array with it, so the
    /// two arrays must stay parallel and the same length.
    /// </summary>
    AnimationClip[] _AllAnimationClips;
    string[] _AllAnimationClipsName;// Get all the animation name to play 
    public Action<ShipController> _ShipDisappear, _ShipOcurr;
    Ocean _Ocean;
    /// <summary>
    /// Chain counter kept by ShipOccur and ShipDisappear; it is separate from _CurShipNum, which
    /// counts the TouchInfo list.
    /// </summary>
    int curShipNum = 0;
    public GameObject _ShipPrefab, _OceanPrefab, _DolphinPrefab, _GalssWaveObj;
    GameObject mainCanvasPrefab;
    public GameObject _RayAnimationPrefab;
    public GameObject _RioAnimationPrefab;
    public GameObject _ValmeniaAnimationPrefab;
    public GameObject _InterActiveTypePrefab;
    /// <summary>
    /// Live per-finger effect objects: addAnima raises it and each removal lowers it, clamped at
    /// zero. Init sets it back to 0.
    /// </summary>
    public int _CurRayAnimationNum = 0;
    public bool m_UpdateOcean = false;
    /// <summary>
    /// Keyed by finger id. Dictionary.Add throws on a duplicate key, so LoadAllAniamtion removes a
    /// finger's old entry before calling addAnima again.
    /// </summary>
    public Dictionary<int, GameObject> _RayAnimationObjList = new Dictionary<int, GameObject>();
    /// <summary>
    /// Cap checked by LoadAllAniamtion before it spawns a new per-finger object; a type change on
    /// an existing finger replaces the object without checking it.
    /// </summary>
    int _rayAnimationNum = 10;
    /// <summary>
    /// Records which type spawned each finger's object; it holds the same keys as
    /// _RayAnimationObjList and is added to and removed from alongside it.
    /// </summary>
    public Dictionary<int, ObjectType> pointType = new Dictionary<int, ObjectType>();

    /// <summary>
    /// Per-ship touch record: the ship's transform, whether a finger is steering it, the last
    /// target position and the steering finger id. Reset writes -1 as the free id; InitFromScene
    /// and NotifyMoveFinger write -1500.
    /// </summary>
    public class TouchInfo
    {
        public RectTransform _ship = null;
        public double radius;
        public bool IsTouch = false;
        public Vector3 TouchPosition = Vector3.zero;
        public int fingerID = -1;
        public TouchInfo()
        {
            _ship = null;
            IsTouch = false;
            TouchPosition = Vector3.zero;
            fingerID = -1;
        }

        /// <summary>
        /// The tween argument is stored as IsTouch; UpdateShipInfoByFingerId always passes true.
        /// </summary>
        public void SetInfo(Vector3 targetPosition, bool tween, int fingerID)
        {
            TouchPosition = targetPosition;
            IsTouch = tween;
            this.fingerID = fingerID;
        }
        public void Reset()
        {
            IsTouch = false;
            TouchPosition = Vector3.zero;
            fingerID = -1;
        }
        /// <summary>
        /// Adopts a transform already in the scene and registers itself in the shared ship list,
        /// which raises _CurShipNum. The as cast gives null when the transform is not a
        /// RectTransform.
        /// </summary>
        public void InitFromScene(Transform trans)
        {
            _ship = trans as RectTransform;
            IsTouch = false;
            TouchPosition = Vector3.zero;
            fingerID = -1500;
            _Instance._curShipsExsitInScene.Add(this);
        }

    }

    public int _CurShipNum { get { return _curShipsExsitInScene.Count; } }
    public float _WaitedTime { get { return _waitedTime; } }
    public List<TouchInfo> _curShipsExsitInScene = new List<TouchInfo>();

    /// <summary>
    /// ShipOccur stops asking for further ships once curShipNum reaches this value.
    /// </summary>
    private int MAX_SHIP = 2;
    float _waitedTime = 5;



    /// <summary>
    /// The argument is ignored; this only forwards to the guarded Init.
    /// </summary>
    public void Init(bool Enter)
    {
        Init();
    }

    /// <summary>
    /// Runs its body once, until Reset clears _IsInited. It zeroes the counters and empties the
    /// dolphin list so the first ControlDolphin call loads dolphins again.
    /// </summary>
    void Init()
    {
        if (_IsInited)
        {
            return;
        }
        m_UpdateOcean = true;
        curShipNum = 0;
        _CurRayAnimationNum = 0;
        _loadDolphin = false;
        _DolphinList.Clear();
        _IsInited = true;
    }

    /// <summary>
    /// Only starts the load; the caller must wait on the returned request before reading its asset.
    /// </summary>
    public ResourceRequest InitAsyn(string name)
    {
        return Resources.LoadAsync<GameObject>(name);
    }

    /// <summary>
    /// Coroutine: loads the camera prefab synchronously on first use and waits one end of frame. It
    /// then sets _AsynFinish, which isInit requires.
    /// </summary>
    public IEnumerator AsynLoadAsset()
    {
        if (mainCanvasPrefab == null)
            mainCanvasPrefab = Resources.Load("Prefabs/OceanMainCamera") as GameObject;
        yield return new WaitForEndOfFrame();
        _AsynFinish = true;
    }

    /// <summary>
    /// Does work only on the first call after construction or Reset. It also initialises
    /// DeskTagMgr's prefabs.
    /// </summary>
    public void InitPrefab()
    {
        if (!_IsInited)
        {
            Init();
            DeskTagMgr._Instance.InitPrefab();
        }
    }

    #region load ocean water surface
    //only enble one ocean water surface
    /// <summary>
    /// init the Ocean.cs
    /// 
    /// </summary>
    void InitOcean()
    {

        // Sets sun and player on the prefab's own component before instantiating, so the clone
        // starts with them. Needs an object named "Sun" and at least one ship record; otherwise
        // Find returns null or index 0 is out of range, and the call throws.
        if (_OceanPrefab)
        {
            _Ocean = _OceanPrefab.GetComponent<Ocean>();
            GameObject sun = GameObject.Find("Sun");
            _Ocean.sun = sun.transform;
            _Ocean.player = _curShipsExsitInScene[0]._ship;
            GameObject.Instantiate(_OceanPrefab);
        }
    }

    #endregion

    #region load ship
    //only load one ship
    /// <summary>
    /// load the ship
    /// the first is _ShipPrefab.transform.position is (0,0,0)
    /// </summary>
    void LoadShip()
    {
        if (_ShipPrefab)
        {
            // The prefab is moved for the clone and then restored, so the asset keeps its authored
            // position. The first ship, with an empty list, spawns at that authored position.
            Vector3 pos = _ShipPrefab.transform.position;
            // Adds the component to the prefab itself when missing, so the clone always carries a
            // ShipController.
            if (_ShipPrefab.GetComponent<ShipController>() == null) _ShipPrefab.AddComponent<ShipController>();
            if (_CurShipNum > 0)
            {
                Vector3 ori = CameraViewManager._Instance.GetViewPos();
                // The view position's y becomes the world z, while the height stays the prefab's
                // own y.
                _ShipPrefab.transform.position = new Vector3(ori.x, _ShipPrefab.transform.position.y, ori.y);
            }
            GameObject go = GameObject.Instantiate(_ShipPrefab);
            _ShipPrefab.transform.position = pos;
            TouchInfo info = new TouchInfo();
            info._ship = go.transform as RectTransform;
            info.radius = 0f;
            info.TouchPosition = Vector3.zero;
            info.IsTouch = false;
            // The controller and the ship list share the same TouchInfo object, so touch updates
            // made through the list reach the controller.
            go.GetComponent<ShipController>()._ShipInfo = info;
            go.GetComponent<ShipController>()._Init = true;

            _ZDistance = Camera.main.transform.position.y - go.transform.position.y;
            _curShipsExsitInScene.Add(info);
        }
    }

    /// <summary>
    /// Chains new ships until the cap: the first call raises the count to 1, below 2, and asks for
    /// another after _waitedTime seconds; the second raises it to 2 and returns.
    /// </summary>
    void ShipOccur(ShipController ship)
    {
        curShipNum++;
        if (curShipNum >= MAX_SHIP) return;
        ship.LoadNextShip(_waitedTime);
    }

    public IEnumerator LoadShipAfterWaitedTime(float sec)
    {
        yield return new WaitForSeconds(sec);
        LoadShip();
    }

    /// <summary>
    /// Destroys the ship at once, lowers the counter with a floor of zero and loads a replacement
    /// straight away.
    /// </summary>
    void ShipDisappear(ShipController ship)
    {
        GameObject.DestroyImmediate(ship.gameObject);
        curShipNum--;
        if (curShipNum < 0) curShipNum = 0;
        //Canvas add ship
        LoadShip();
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound. If the pick equals the clip already
    /// playing, the index steps back one and is clamped. With 3 clips, a matching pick of 2 becomes
    /// 1, but a matching pick of 0 becomes -1, which is clamped to 0, so the same name comes back.
    /// </summary>
    public string GetClipName(ShipController ship)
    {
        int index = UnityEngine.Random.Range(0, _AllAnimationClips.Length);
        if (ship._playAnimationName == _AllAnimationClipsName[index])
            index--;

        index = Mathf.Clamp(index, 0, _AllAnimationClipsName.Length - 1);
        return _AllAnimationClipsName[index];
    }

    /// <summary>
    /// The index must lie within _curShipsExsitInScene; no range check is made here.
    /// </summary>
    public GameObject GetShipByIndex(int index)
    {
        return _curShipsExsitInScene[index]._ship.gameObject;
    }

    public ResourceMgr.TouchInfo GetShipInfoByIndex(int index)
    {
        return _curShipsExsitInScene[index];
    }

    public void NotifyTarget(ShipController ship, ShipTarget.ExecType state)
    {
    }
    #endregion


    #region load Dolphin

    /// <summary>
    /// Instantiates one group scaled by 20 and collects every DolphinController under it.
    /// </summary>
    void LoadDolphin()
    {
        if (_DolphinPrefab)
        {
            GameObject go = GameObject.Instantiate(_DolphinPrefab);
            go.transform.localScale = new Vector3(20, 20, 20);
            DolphinController[] controllers = go.GetComponentsInChildren<DolphinController>();
            foreach (DolphinController controller in controllers)
            {
                _DolphinList.Add(controller);
            }
        }
    }
    /// <summary>
    /// Places a new group at the first dolphin's parent and starts each of its controllers with
    /// that dolphin's radius and move type, so the group joins the moving dolphins. Needs
    /// _DolphinList to be non-empty.
    /// </summary>
    void LoadDolphinAfterOne()
    {
        if (_DolphinPrefab)
        {
            GameObject go = GameObject.Instantiate(_DolphinPrefab);
            {
                go.transform.position = _DolphinList[0].parent.transform.position;
                go.transform.localScale = new Vector3(20, 20, 20);
                DolphinController[] controllers = go.GetComponentsInChildren<DolphinController>();
                foreach (DolphinController controller in controllers)
                {

                    controller.StartMove(_DolphinList[0]._Radius, _DolphinList[0]._MoveType);
                    _DolphinList.Add(controller);
                }
            }
        }
    }
    /// <summary>
    /// The limit counts controllers, not groups, and a whole group is added at once.
    /// </summary>
    public IEnumerator LoadNextDolphin()
    {
        yield return new WaitForSeconds(_loadDolphinInternal);
        if (_DolphinList.Count < MaxDolphinNum)
            LoadDolphinAfterOne();
    }

    /// <summary>
    /// The first call loads the initial group. Every call then moves all dolphin parents to the
    /// touch point, placed in the world at _ZDistance from the camera.
    /// </summary>
    public void ControlDolphin(Vector3 targetPos, float radius)
    {
        if (!_loadDolphin)
        {
            LoadDolphin();
            _loadDolphin = true;
        }
        Vector3 worldPos = targetPos;
        worldPos.z = _ZDistance;
        worldPos = Camera.main.ScreenToWorldPoint(worldPos);
        // The radius argument is replaced, so every dolphin circles with radius 20.
        radius = 20f;
        for (int i = 0; i < _DolphinList.Count; i++)
        {
            _DolphinList[i].parent.position = worldPos;
            _DolphinList[i].StartMove(radius, DolphinController.MoveType.MoveWithUser);
        }

    }
    int MaxDolphinNum = 4;
    bool _loadDolphin = false;
    float _loadDolphinInternal = 4;

    public List<DolphinController> _DolphinList = new List<DolphinController>();
    #endregion


    #region light ray animation , run 10 at most by now
    /// <summary>
    /// add the animation modle when finger in the top screen
    /// </summary>
    /// <param name="targetPos"></param>
    /// <param name="fingerId"></param>
    public void addAnima(Vector3 targetPos, int fingerId, ObjectType m_type)
    {
        // Each spawning branch loads its prefab from Resources on first use, places the clone at
        // the touch point 100 units from the camera and registers it under the finger id in both
        // dictionaries. The shoe types do nothing.
        switch (m_type)
        {
            case ObjectType.UNKNOWN:
                if (_RayAnimationPrefab == null)
                {
                    _RayAnimationPrefab = Resources.Load("Prefabs/LightWaveNew") as GameObject;
                }
                if (_RayAnimationPrefab != null)
                {
                    _CurRayAnimationNum++;
                    GameObject go = GameObject.Instantiate(_RayAnimationPrefab);
                    Vector3 worldPos = targetPos;
                    worldPos.z = 100;
                    worldPos = Camera.main.ScreenToWorldPoint(worldPos);
                    go.transform.position = worldPos;
                    _RayAnimationObjList.Add(fingerId, go);
                    pointType.Add(fingerId, m_type);
                }
                break;
            case ObjectType.SHOE_0:
                break;
            case ObjectType.SHOE_1:
                break;
            case ObjectType.JUICE_0:
                if (_ValmeniaAnimationPrefab == null)
                {
                    _ValmeniaAnimationPrefab = Resources.Load("Prefabs/ValmeniaAnim") as GameObject;
                }
                if (_ValmeniaAnimationPrefab != null)
                {
                    _CurRayAnimationNum++;
                    GameObject go = GameObject.Instantiate(_ValmeniaAnimationPrefab);
                    Vector3 worldPos = targetPos;
                    worldPos.z = 100;
                    worldPos = Camera.main.ScreenToWorldPoint(worldPos);
                    go.transform.position = worldPos;
                    _RayAnimationObjList.Add(fingerId, go);
                    pointType.Add(fingerId, m_type);
                }
                break;
            case ObjectType.JUICE_1:
                if (_RioAnimationPrefab == null)
                {
                    _RioAnimationPrefab = Resources.Load("Prefabs/RioAnim") as GameObject;
                }
                if (_RioAnimationPrefab != null)
                {
                    _CurRayAnimationNum++;
                    GameObject go = GameObject.Instantiate(_RioAnimationPrefab);
                    Vector3 worldPos = targetPos;
                    worldPos.z = 100;
                    worldPos = Camera.main.ScreenToWorldPoint(worldPos);
                    go.transform.position = worldPos;
                    _RayAnimationObjList.Add(fingerId, go);
                    pointType.Add(fingerId, m_type);
                }
                break;
            case ObjectType.INTERACTOR_TYPE:
                if (_InterActiveTypePrefab == null)
                {
                    _InterActiveTypePrefab = Resources.Load("Prefabs/InteractiveTypeAnim") as GameObject;
                }
                if (_InterActiveTypePrefab != null)
                {
                    _CurRayAnimationNum++;
                    GameObject go = GameObject.Instantiate(_InterActiveTypePrefab);
                    Vector3 worldPos = targetPos;
                    worldPos.z = 100;
                    worldPos = Camera.main.ScreenToWorldPoint(worldPos);
                    go.transform.position = worldPos;
                    _RayAnimationObjList.Add(fingerId, go);
                    pointType.Add(fingerId, m_type);
                }
                break;
            case ObjectType.CAR_0:
            case ObjectType.CAR_1:
            case ObjectType.BOTTLE_0:
            case ObjectType.BOTTLE_1:
                // No car or bottle effect starts while hockey shows: hockey holds the blocking flag.
                if (carTagMgr && !isHockeyShowing)
                {
                    // Claims the shared lock, which keeps ShowHockey from starting until
                    // RemoveCarEffect releases it.
                    if (!m_isBlockingEffect)
                    {
                        m_isBlockingEffect = true;
                    }
                    // The car effect starts only while PhoneStateValue.spawnPosTouchId still
                    // equals DEFUALTTOUCHID.
                    if (PhoneStateValue.spawnPosTouchId == PhoneStateValue.DEFUALTTOUCHID)
                    {
                        carTagMgr.Enter(targetPos, m_type);
                    }
                }
                break;
            case ObjectType.NORMAL_CUP_0:
                // The lock is claimed even while hockey shows, but the cup effect itself only
                // loads when hockey is off.
                if (!m_isBlockingEffect)
                {
                    m_isBlockingEffect = true;
                }
                if (PhoneStateValue.spawnPosTouchId == PhoneStateValue.DEFUALTTOUCHID && !isHockeyShowing)
                {
                    PQNormalEffectMgr._Instance.LoadEffect(PQNormalEffectMgr.NormalEffectType.NormalCup, fingerId, targetPos);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Routes one touch by type. For car and bottle, any object held by this finger is dropped
    /// first. With no carTagMgr, the manager is taken from the scene's OceanMainCamera and the
    /// effect is started; otherwise the running effect only follows the touch. FindObjectOfType
    /// returning null makes this throw.
    /// </summary>
    public void LoadAllAniamtion(Vector3 targetPos, int fingerId, ObjectType m_type)
    {
        if (m_type == ObjectType.CAR_0 
            || m_type == ObjectType.CAR_1 
            || m_type == ObjectType.BOTTLE_1 
            || m_type == ObjectType.BOTTLE_0)
        {
            if (_RayAnimationObjList.ContainsKey(fingerId) && pointType.ContainsKey(fingerId))
            {
                GameObject.DestroyImmediate(_RayAnimationObjList[fingerId]);
                _RayAnimationObjList.Remove(fingerId);
                _CurRayAnimationNum--;
                pointType.Remove(fingerId);
                if (_CurRayAnimationNum < 0)
                {
                    _CurRayAnimationNum = 0;
                }
            }
            if (carTagMgr == null)
            {
                OceanMainCamera camera = GameObject.FindObjectOfType<OceanMainCamera>();
                carTagMgr = camera.carTagMgr;
                addAnima(targetPos, fingerId, m_type);
            }
            else
            {
                carTagMgr.UpdatePos(targetPos);
            }
        }
        else if (m_type == ObjectType.NORMAL_CUP_0)
        {
            // For the cup type, an object this finger still holds from another type is removed.
            // With no entry, addAnima starts the cup effect while under the cap.
            if (_RayAnimationObjList.ContainsKey(fingerId))
            {
                if (pointType.ContainsKey(fingerId))
                {
                    GameObject.DestroyImmediate(_RayAnimationObjList[fingerId]);
                    _RayAnimationObjList.Remove(fingerId);
                    _CurRayAnimationNum--;
                    pointType.Remove(fingerId);
                    if (_CurRayAnimationNum < 0)
                    {
                        _CurRayAnimationNum = 0;
                    }
                }
            }
            else
            {
                if (_CurRayAnimationNum < _rayAnimationNum)
                {
                    addAnima(targetPos, fingerId, m_type);
                }
            }
        }
        else
        {
            if (_RayAnimationObjList.ContainsKey(fingerId))
            {
                if (pointType.ContainsKey(fingerId))
                {

                    ObjectType shownType = pointType[fingerId];
                    // Same type moves the object. A changed type replaces it: a finger that
                    // spawned JUICE_0 and now reports JUICE_1 loses the Valmenia object, the count
                    // drops from 1 to 0, and a Rio object is spawned.
                    if (shownType == m_type)
                    {
                        Vector3 tar = targetPos;
                        tar.z = 100;
                        tar = Camera.main.ScreenToWorldPoint(tar);
                        _RayAnimationObjList[fingerId].transform.position = tar;

                    }
                    else
                    {
                        GameObject.DestroyImmediate(_RayAnimationObjList[fingerId]);
                        _RayAnimationObjList.Remove(fingerId);
                        _CurRayAnimationNum--;
                        pointType.Remove(fingerId);
                        if (_CurRayAnimationNum < 0)
                        {
                            _CurRayAnimationNum = 0;
                        }
                        addAnima(targetPos, fingerId, m_type);
                    }

                }
            }
            else
            {
                if (_CurRayAnimationNum < _rayAnimationNum)
                {
                    addAnima(targetPos, fingerId, m_type);
                }
            }
        }
    }

    /// <summary>
    /// Ends a touch: removes this finger's object from both dictionaries when present. The
    /// cup-effect removal and the ripple touch-up always run, even when no entry exists.
    /// </summary>
    public void UpdateGrassRemove(int id)
    {
        if (_RayAnimationObjList.ContainsKey(id))
        {
            _CurRayAnimationNum--;
            if (_CurRayAnimationNum < 0)
            {
                _CurRayAnimationNum = 0;
            }
            GameObject.DestroyImmediate(_RayAnimationObjList[id]);
            _RayAnimationObjList.Remove(id);
            pointType.Remove(id);
        }
        //Destroy normal effect if need!
        PQNormalEffectMgr._Instance.RemoveEffect(id);
        //Ripple on touch up
        Boot.me.rippleEffect.onTouchUp(id);
    }

    /// <summary>
    /// Stop car effect due to 2 event : 1. tag leaving 2. timeout
    /// </summary>
    public void RemoveCarEffect()
    {
        if (carTagMgr)
        {
            // Clearing the flag lets hockey and new car or cup effects start again; while hockey
            // shows, the flag is hockey's and stays. Setting carTagMgr to null makes the next car
            // tag look the manager up again.
            if (m_isBlockingEffect && !isHockeyShowing)
            {
                m_isBlockingEffect = false;
            }
            carTagMgr.Stop();
            carTagMgr = null;
        }
    }

    /// <summary>
    /// Works only in the main ocean scene and needs an object named "ShipCamera". It first sends a
    /// ripple touch-up for the stored spawn touch id. Hockey starts only when no effect holds the
    /// lock; it clears FaPaiMgr's objects and pauses ocean updates.
    /// </summary>
    public void ShowHockey()
    {
        if (FrameStateMgr._Instance.IsMainOceanScene)
        {
            IceEffect ice = GameObject.Find("ShipCamera").GetComponent<IceEffect>();
            if (PhoneStateValue.spawnPosTouchId != PhoneStateValue.DEFUALTTOUCHID && Boot.me != null)
            {
                Boot.me.rippleEffect.onTouchUp(PhoneStateValue.spawnPosTouchId);
            }
            if (ice != null && !m_isBlockingEffect)
            {
                FaPaiMgr.me.DestoryImmediately();
                m_isBlockingEffect = true;
                ice.PlayHockey();
                m_UpdateOcean = false;
                isHockeyShowing = true;
            }
        }
        else
        {
            InputManager._Instance.SetOneMessageToToast(AlertManager.AlertType.Weak, "Please use in the ocean scene.", string.Empty, null);
        }
    }

    /// <summary>
    /// Reverses ShowHockey: it releases the lock, stops the ice effect and resumes ocean updates.
    /// It acts only when the lock is set.
    /// </summary>
    public void HideHockey()
    {
        if (FrameStateMgr._Instance.IsMainOceanScene)
        {
            IceEffect ice = GameObject.Find("ShipCamera").GetComponent<IceEffect>();
            if (ice != null && m_isBlockingEffect)
            {
                m_isBlockingEffect = false;
                ice.StopHockey();
                m_UpdateOcean = true;
                isHockeyShowing = false;
            }
        }
    }

    /// <summary>
    /// Frees every ship steered by this finger so UpdateShipInfoByFingerId can hand it to another
    /// finger.
    /// </summary>
    public void NotifyMoveFinger(int fingerId)
    {
        for (int i = 0; i < _curShipsExsitInScene.Count; i++)
        {
            if (fingerId == _curShipsExsitInScene[i].fingerID)
            {
                _curShipsExsitInScene[i].IsTouch = false;
                _curShipsExsitInScene[i].fingerID = -1500;
            }
        }
    }

    public void ChangeLightWave(int index)
    {
    }

    /// <summary>
    /// A ship already bound to this finger is updated first; otherwise the first untouched ship is
    /// bound. For example, with ship 0 held by finger 1, finger 2 gets ship 1. When every ship is
    /// held, nothing changes. The tween argument is unused.
    /// </summary>
    public void UpdateShipInfoByFingerId(int fingerId, Vector3 targetPos, bool tween = true)
    {
        for (int i = 0; i < _curShipsExsitInScene.Count; i++)
        {
            if (fingerId == _curShipsExsitInScene[i].fingerID)
            {
                _curShipsExsitInScene[i].SetInfo(targetPos, true, fingerId);
                return;
            }
        }
        for (int i = 0; i < _curShipsExsitInScene.Count; i++)
        {
            if (!_curShipsExsitInScene[i].IsTouch)
            {
                _curShipsExsitInScene[i].SetInfo(targetPos, true, fingerId);
                break;
            }
        }
    }

    /// <summary>
    /// True when any ship record holds this finger id.
    /// </summary>
    public bool IsShipsFinger(int fingerID)
    {
        for (int i = 0; i < _curShipsExsitInScene.Count; i++)
        {
            if (fingerID == _curShipsExsitInScene[i].fingerID)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Clears the init flags so Init, InitPrefab and AsynLoadAsset must run again before isInit is
    /// true. Dictionary.Clear drops only the references, so effect objects still in the scene are
    /// not destroyed here.
    /// </summary>
    public void Reset()
    {
        _IsInited = false;
        _AsynFinish = false;
        //全部清除
        m_UpdateOcean = false;
        if (_curShipsExsitInScene.Count > 0)
        {
            _curShipsExsitInScene.Clear();

        }

        _RayAnimationObjList.Clear();
        pointType.Clear();
        AssetBundleMgr._Instance.UnLoadBundle("lordetra.tablesetting");
    }

    /// <summary>
    /// Both the synchronous Init and the AsynLoadAsset coroutine must have completed.
    /// </summary>
    public bool isInit()
    {
        return _IsInited && _AsynFinish;
    }
}
