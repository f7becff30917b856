/*
 * Runs one floating photo on a touch table. The photo drifts right while swaying, follows
 * one-finger drags, and responds to two-finger pinch and twist. When the last finger lifts, a
 * short tap toggles zoom and a quick flick throws the photo with a tween. Each Update first checks
 * InputManager's big-point flag and shrinks the photo away while it is set. Otherwise it adopts
 * new fingers whose ray hits this object into Touch_List, then applies ImageUpdate, then drifts if
 * no finger is held. Finger releases go out through FlowImageMgr.RemoveFinger and come back as
 * RemoveTouchFinger, which reads the gesture before dropping the finger. After a drifting photo
 * has been out of view for delayInternal seconds, Reset puts it back at its spawn slot and asks
 * the manager for a new picture.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlowImage : MonoBehaviour
{
    public bool Is_Touched = false;
    public enum ZoomState
    {
        ZoomIn,
        ZoomOut
    }
    /// <summary>
    /// Width divided by height of the current texture, set by FlowImageMgr.LoadImageFormDir; every
    /// scale change sets z to x divided by this so the quad keeps the picture's proportions.
    /// </summary>
    [System.NonSerialized]
    public float Image_Aspect = 1;
    /// <summary>
    /// At most this many fingers are held; UpdateTouchInfo ignores a new third finger.
    /// </summary>
    private int Touch_Control_Num = 2;
    /// <summary>
    /// ZoomOut means the photo is at originScale, so the next tap zooms it up to the manager's
    /// scaleSize.z; ZoomIn means the next tap returns it to originScale.
    /// </summary>
    private ZoomState zoomState = ZoomState.ZoomOut;
    public int Flow_Image_Id = 0;
    public BoxCollider boxCollider;
    public MeshRenderer meshRenderer;

    /// <summary>
    /// Keyed by fingerId and holds the latest Touch for each finger that landed on this photo.
    /// </summary>
    public Dictionary<int, Touch> Touch_List = new Dictionary<int, Touch>();

    /// <summary>
    /// Normalized vector from the first to the second finger in the previous pinch frame; the turn
    /// between frames is measured against it.
    /// </summary>
    private Vector3 relativeRotDir = Vector3.zero;
    /// <summary>
    /// Scale fitted to the texture when it loaded; the big-point restore, zoom-out and Reset all
    /// return to it.
    /// </summary>
    public Vector3 originScale;
    /// <summary>
    /// True while the photo is shrunk to zero for the big-point state, so each shrink or restore
    /// tween starts only once per change.
    /// </summary>
    public bool m_min = false;
    private float m_sumSpeed = 0;
    /// <summary>
    /// Finger spread in pixels from the previous pinch frame; 0 means no pinch is running, so the
    /// next two-finger frame takes its own spread as the baseline.
    /// </summary>
    private float relativeDis = 0;

    /// <summary>
    /// Time the current one-finger drag began; RemoveTouchFinger compares against it to tell a tap
    /// (under 0.1 s) from a flick (under 0.3 s).
    /// </summary>
    private float lastTouchTime = 0;
    private float touch_flow_speed = 1000f;

    /// <summary>
    /// Sign of the idle sway rotation, +1 or -1, flipped each time interal seconds pass.
    /// </summary>
    private int changeDirection = 1;
    /// <summary>
    /// Seconds until the next sway flip; the first one is 2 s, so the photo swings to the middle of
    /// its arc before the later 4 s swings.
    /// </summary>
    private float interal = 2;
    private float startTime = 0;
    /// <summary>
    /// Set while a tap-zoom or flick tween runs and stops the idle drift so it does not fight the
    /// tween; cleared by CompleteTween and Reset.
    /// </summary>
    private bool isTweening = false;

    public bool isLoadImage = false;
    /// <summary>
    /// The picture last loaded from the USB folder. FlowImageMgr frees it when the next one
    /// replaces it.
    /// </summary>
    [System.NonSerialized]
    public Texture usbTexture;
    /// <summary>
    /// Anchors for a one-finger drag: PreMovedPos is the world point under the finger at drag
    /// start, PreTouchPos its screen position, and CurImagePos the photo's position then.
    /// </summary>
    private bool isMovedImage = false;
    private Vector3 PreMovedPos;
    private Vector2 PreTouchPos;
    private Vector3 CurImagePos;
    private Vector3 m_flyDir;

    /// <summary>
    /// Mirrors the enabled state of collider and renderer, so StateVisiable only changes them when
    /// the state really changes.
    /// </summary>
    private bool visable = true;
    // Start is called before the first frame update
    private void Start()
    {
        // Starts with no fingers held.
        Touch_List = new Dictionary<int, Touch>();
        interal = 2f;
        startTime = Time.realtimeSinceStartup;
        // Spawning works as a chain: each photo schedules the next spawn, and LoadOneFlowImage
        // refuses once Cur_Exsit_Num reaches Max_Num.
        StartCoroutine(FlowImageMgr._Instance.LoadNextFlowImage());
    }
    public void StateVisiable(bool state)
    {
        // Hiding disables the collider as well, so raycasts in Update stop picking up this photo.
        if (visable != state)
        {
            boxCollider.enabled = state;
            meshRenderer.enabled = state;
            visable = state;
        }       
    }

    private void ImageUpdate()
    {
        // Until a texture and originScale are in place, fingers are still collected but drags and
        // pinches are not applied.
        if (!isLoadImage)
        {
            return;
        }
        if (Touch_List.Count == 1)
        {
            foreach (var touch in Touch_List)
            {
                Touch touchInfo = touch.Value;
                // The finger is projected 80 + Cur_Exsit_Num - 1 units in front of the camera;
                // with two photos spawned, that is 81 units.
                var touchWorldPos = new Vector3(touchInfo.position.x, touchInfo.position.y, 80 + FlowImageMgr._Instance.Cur_Exsit_Num - 1);
                touchWorldPos = Camera.main.ScreenToWorldPoint(touchWorldPos);
                // The first drag frame stores the anchors; later frames move the photo by the
                // finger's world offset since then, so the photo keeps its offset from the finger
                // instead of snapping its centre under it.
                if (!isMovedImage)
                {
                    isMovedImage = true;
                    PreMovedPos = touchWorldPos;
                    PreTouchPos = touchInfo.position;
                    CurImagePos = transform.position;
                    lastTouchTime = Time.realtimeSinceStartup;
                }
                else
                {
                    transform.position = CurImagePos + (touchWorldPos - PreMovedPos);
                }
                // Clearing the pinch baseline means a second finger added later starts a fresh
                // pinch with no jump.
                relativeDis = 0;
            }
        }
        else if (Touch_List.Count == 2)
        {
            // A second finger ends the drag; if one finger stays, the drag restarts anchored at
            // that moment, with a new lastTouchTime.
            m_sumSpeed = 0;
            isMovedImage = false;
            Vector2[] touchPositions = { Vector2.zero, Vector2.zero };
            int index = 0;
            // Positions go into the array in dictionary enumeration order, and both the spread and
            // the turn vector are taken from the first entry to the second.
            foreach (var touch in Touch_List)
            {
                touchPositions[index] = touch.Value.position;
                index++;
            }
            // On the first pinch frame the baseline equals the current spread and direction, so
            // disFactor and angle both come out 0.
            if (relativeDis == 0)
            {
                relativeDis = Vector2.Distance(touchPositions[0], touchPositions[1]);
                relativeRotDir = Vector3.Normalize(touchPositions[1] - touchPositions[0]);
            }
            float dis = Vector2.Distance(touchPositions[0], touchPositions[1]);
            float zoomSpeed = 50;
            // Each 50 px change in spread since the last frame changes the width by 1; fingers
            // moving from 300 to 400 px apart add 2, and the result is then clamped to scaleSize.x
            // through scaleSize.z.
            float disFactor = (dis - relativeDis) / zoomSpeed;
            var rotDir = Vector3.Normalize(touchPositions[1] - touchPositions[0]);
            // Vector3.Angle is unsigned (0 to 180 degrees); the cross product below supplies the
            // direction.
            var angle = Vector3.Angle(rotDir, relativeRotDir);

            float scaleSize = transform.localScale.x + disFactor;
            scaleSize = FlowImageMgr._Instance.GetRightScaleSize(scaleSize);
            // y stays 1 and z follows from the aspect; width 6 with aspect 1.5 gives z = 4.
            var scale = new Vector3(scaleSize, 1, scaleSize / Image_Aspect);
            transform.localScale = scale;
            var cross = Vector3.Cross(relativeRotDir, rotDir);

            // Both finger vectors lie in the screen XY plane, so cross.z gives the turn: a
            // clockwise twist on screen (cross.z negative) adds the angle to the yaw, a
            // counter-clockwise twist subtracts it.
            if (cross.z <= 0)
            {
                // The rotation is rebuilt from the yaw alone, so any x or z tilt is dropped.
                transform.localRotation = Quaternion.Euler(0, (transform.eulerAngles.y + angle), 0);
            }
            else
            {
                transform.localRotation = Quaternion.Euler(0, (transform.eulerAngles.y - angle), 0);
            }
            // The baselines move forward every frame, so each frame applies only the change since
            // the last one.
            relativeDis = dis;
            relativeRotDir = Vector3.Normalize(touchPositions[1] - touchPositions[0]);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // While the big-point flag is set, all touch handling and drifting are skipped; the photo
        // tweens to zero once, and tweens back to originScale once the flag clears.
        if (InputManager._Instance.hasBigPoint)
        {
            if (!m_min)
            {
                iTween.ScaleTo(gameObject, new Vector3(0f, 0f, 0f), 1f);
                m_min = true;
            }

            return;
        }
        else
        {
            if (m_min)
            {
                iTween.ScaleTo(gameObject, originScale, 1f);
                m_min = false;
            }
        }

        // Fingers already held are refreshed. An ended or cancelled one is stored first, so
        // RemoveTouchFinger sees where it was released.
        for (int i = 0; i < Input.touchCount; i++)
        {
            var touch = Input.GetTouch(i);
            if (Touch_List.ContainsKey(touch.fingerId))
            {
                Touch_List[touch.fingerId] = touch;
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    FlowImageMgr._Instance.RemoveFinger(touch.fingerId);
                }
            }
            else
            {
                Ray ray = Camera.main.ScreenPointToRay(touch.position);
                RaycastHit hit;
                // A new finger is adopted only if the first collider within 300 units of its ray
                // has this object's name; the manager names each spawn FlowImage plus a counter.
                if (Physics.Raycast(ray, out hit, 300) && hit.collider.name == this.gameObject.name)
                {
                    UpdateTouchInfo(touch);
                }
            }
        }

        //image update
        ImageUpdate();

        // With no fingers held, the gesture state is cleared so the next touch starts fresh.
        if (Touch_List.Count == 0)
        {
            if (m_sumSpeed != 0)
            {
                m_sumSpeed = 0;
            }
            if (isMovedImage)
            {
                isMovedImage = false;
            }
            if (relativeDis != 0)
            {
                relativeDis = 0;
            }

            // While a tween runs, or while the photo is zoomed in, the photo holds still.
            if (isTweening)
            {
                return;
            }
            // Idle drift moves the photo 15 units per second along world +X.
            transform.Translate(Vector3.right * Time.deltaTime * 15f, Space.World);
            if ((Time.realtimeSinceStartup - startTime) > interal)
            {
                changeDirection = -changeDirection;
                startTime = Time.realtimeSinceStartup;
                interal = 4f;
            }
            // Sway turns the photo 10 degrees per second about its own up axis, in the direction
            // set by changeDirection.
            transform.Rotate(transform.up, Time.deltaTime * 10f * changeDirection);
            if (IsInView(transform.position))
            {
                if (!isShow)
                {
                    isShow = true;
                }
            }
            else
            {
                // Leaving the view starts the countdown once; if the photo is still out of view
                // after delayInternal seconds, Reset recycles it.
                if (isShow)
                {
                    isShow = false;
                    delayResetTime = Time.realtimeSinceStartup;
                    realReset = true;
                }
                if (realReset && (Time.realtimeSinceStartup - delayResetTime) > delayInternal)
                {
                    Reset();
                    realReset = false;
                }
            }
        }
    }

    public void UpdateTouchInfo(Touch touch)
    {
        if (Touch_List.ContainsKey(touch.fingerId))
        {
            Touch_List[touch.fingerId] = touch;
        }
        else
        {
            // A third finger is ignored rather than replacing one already held.
            if (Touch_List.Count < Touch_Control_Num)
            {
                Touch_List.Add(touch.fingerId, touch);
            }
        }
        // A touch cancels a pending recycle countdown and marks the photo as shown.
        if (realReset)
        {
            realReset = false;
            isShow = true;
        }
    }

    /// <summary>
    /// Seconds a drifting photo must stay out of view before it is recycled.
    /// </summary>
    private float delayInternal = 5;
    private bool isShow = false;
    private float delayResetTime = 0;
    private bool realReset = false;
    /// <summary>
    /// Gestures are only read when this was the only finger. A tap is a release within 0.1 s of
    /// drag start that moved under 50 px. A flick is a release between 0.1 and 0.3 s that moved 50
    /// px or more; a (60, 80) px flick moves the photo 120 units on x and 160 on z over 1 s.
    /// </summary>
    public void RemoveTouchFinger(int finger)
    {
        if (Touch_List.ContainsKey(finger))
        {
            if (Touch_List.Count == 1)
            {
                Vector2 touchPos = Touch_List[finger].position;
                float timeInternal = Time.realtimeSinceStartup - lastTouchTime;
                if (timeInternal < .1f)
                {
                    isMovedImage = false;
                    float touchDis = Vector2.Distance(touchPos, PreTouchPos);
                    if (touchDis < 50)
                    {
                        isTweening = true;
                        // Zooming in has no completion callback, so isTweening stays set and the
                        // photo holds still until the zoom-out tween reaches CompleteTween.
                        if (zoomState == ZoomState.ZoomOut)
                        {
                            StartScaleTween();
                            zoomState = ZoomState.ZoomIn;
                        }
                        else
                        {
                            CompleteScaleInfo(true);
                            zoomState = ZoomState.ZoomOut;
                        }
                    }
                }
                else if (timeInternal < .3f)
                {
                    isMovedImage = false;
                    float touchDis = Vector2.Distance(touchPos, PreTouchPos);
                    if (touchDis >= 50)
                    {
                        isTweening = true;
                        Vector2 flickDir = (touchPos - PreTouchPos).normalized;
                        // Screen y maps to world z, because the photo moves on the horizontal XZ
                        // plane.
                        m_flyDir = new Vector3(flickDir.x, 0, flickDir.y);
                        MoveForwadSmallDistance(m_flyDir, 200);
                    }
                }
            }
            // The finger is dropped whether or not it counted as a gesture; a photo that does not
            // hold it does nothing.
            Touch_List.Remove(finger);
        }
    }
    void OnDisable()
    {
        // Fingers held when the photo is hidden are dropped; the list stays for its next Update.
        Touch_List.Clear();
    }

    public void UpdateScaleByDistance(float distance, bool allowToNormal = false)
    {
    }
    public void UpdateRotationByAngle(float angle, bool allowToNormal = false)
    {
    }
    public void StartScaleTween(bool isClick = true)
    {
        if (isClick)
        {
            // Clears running scale tweens so repeated taps do not stack. isTweening stays set
            // until a tween reaches CompleteTween.
            iTween.StopByName(gameObject, "CompleteScaleInfo");
            iTween.StopByName(gameObject, "StartScaleTween");
            iTween.StopByName(gameObject, "CompleteTween");
            // The zoom target width is the manager's maximum width, with z taken from the aspect.
            Vector3 endScale = new Vector3(FlowImageMgr._Instance.scaleSize.z, 1, FlowImageMgr._Instance.scaleSize.z / Image_Aspect);
            iTween.ScaleTo(gameObject, iTween.Hash("scale", endScale, "time", .5f, "easetype", iTween.EaseType.linear));
        }
    }
    public void CompleteScaleInfo(bool isClick)
    {

        if (isClick)
        {
            // When this tween ends, CompleteTween clears isTweening, which lets the idle drift
            // resume.
            iTween.ScaleTo(gameObject, iTween.Hash("scale", originScale, "time", .5f, "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "CompleteTween"));
        }
    }
    public void CompleteTween()
    {
        isTweening = false;
        // Also stops any other tweens still running on the photo.
        iTween.Stop(gameObject);
    }

    public void MoveForwadSmallDistance(Vector3 direct, float speed)
    {
        // Stopping an earlier flick keeps two throws from adding up. MoveAdd moves the photo
        // relative to where it is now.
        iTween.StopByName(gameObject, "MoveForwadSmallDistance");
        iTween.StopByName(gameObject, "CompleteTween");
        iTween.MoveAdd(gameObject, iTween.Hash("x", direct.x * speed, "z", direct.z * speed, "space", Space.World, "time", 1, "easeType", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "CompleteTween"));
    }

    /// <summary>
    /// Puts the photo back at its spawn slot and clears the zoom and tween state. isLoadImage stays
    /// false, and touches are ignored, until the new texture finishes loading.
    /// </summary>
    void Reset()
    {
        transform.position = FlowImageMgr._Instance.GetOriginPosById(Flow_Image_Id);
        isTweening = false;
        iTween.Stop(gameObject);
        transform.localScale = originScale;
        isLoadImage = false;
        zoomState = ZoomState.ZoomOut;
        // Renderer.material gives this renderer its own material instance, so the new texture
        // changes only this photo.
        Material mat = GetComponent<Renderer>().material;
        GameCorStart(mat);
    }

    public void GameCorStart(Transform trans, Material mat)
    {
        // The coroutine runs on this photo, so it stops if the photo is disabled or destroyed.
        StartCoroutine(FlowImageMgr._Instance.LoadImageFormDir(this, trans, mat));
    }
    public void GameCorStart(Material mat)
    {
        GameCorStart(this.transform, mat);
    }

    /// <summary>
    /// A point counts as in view only if it lies in front of the camera (dot &gt; 0) and its
    /// viewport x and y are both in 0 to 1. The dot test is needed because points behind the camera
    /// can also project into that range.
    /// </summary>
    public bool IsInView(Vector3 worldPos)
    {
        Transform camTransform = Camera.main.transform;
        Vector2 viewPos = Camera.main.WorldToViewportPoint(worldPos);
        Vector3 dir = (worldPos - camTransform.position).normalized;
        float dot = Vector3.Dot(camTransform.forward, dir);
        if (dot > 0 && viewPos.x >= 0 && viewPos.x <= 1 && viewPos.y >= 0 && viewPos.y <= 1)
            return true;
        else
            return false;
    }
}
