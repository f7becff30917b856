/*
 * Shows a staged tag overlay around a car at a screen position. Enter builds the overlay from the
 * config that matches an ObjectType. Repeated UpdatePos calls move every piece to follow the
 * position, and each time a stage's realtime interval has passed they advance nextCall through
 * PlayRadi, PlayArrow, PlayButton and Complete. Selecting a button moves arrows and builds or
 * refreshes a scrollable panel of sprites and videos, which can be toggled full screen.
 * needReflect flips every horizontal offset when the root is in the right half of the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using LordeTra;
public class CarTagMgr : MonoBehaviour
{
    /// <summary>
    /// Candidate configs, searched in order by objType; the first match becomes tagConfig.
    /// </summary>
    public CarModleScriptableObject[] tagConfigs;
    /// <summary>
    /// Active config, where null means no overlay. GetRightWorldPos and all offsets read it, so
    /// positioning needs it set. StopTrue is the only place that sets it back to null.
    /// </summary>
    private CarModleScriptableObject tagConfig;
    public GameObject carTagParent;

    public Image bg;
    public Image bg2;

    public RectTransform carTagBtnsRect;
    public RectTransform carLogoParent;
    public RectTransform carTagUIContainer;

    public CarLogo m_carLogo;

    private ScrollRect containerImageScrollRect;
    private RectTransform m_ContainerImageRect;
    private RectTransform carTagContainerLabel;

    private VideoPlayer[] videoPlayers;
    private VideoPlayer curVideoPlayer;

    /// <summary>
    /// True while an overlay is built. Enter builds only when this is false, and ResetData clears
    /// it so that the next Enter rebuilds.
    /// </summary>
    private bool isExsited = false;
    /// <summary>
    /// Realtime of the last stage change. UpdatePos calls nextCall once curInternalTime seconds
    /// have passed since this time.
    /// </summary>
    private float freshTime = 0f;

    private float curInternalTime = 0f;
    private Action nextCall;

    /// <summary>
    /// Set by Complete. It stops stage advancement in UpdatePos and makes Stop play the quit
    /// animation instead of tearing down at once.
    /// </summary>
    private bool completeAnim = false;

    private List<CarTagBtn> carTagBtns = new List<CarTagBtn>();
    private List<Transform> arrows = new List<Transform>();

    private Vector3 rootScrPos;
    [HideInInspector]
    public CarTagBtn          carTagSelectBtn;

    private Image             carTagSelectLable;

    /// <summary>
    /// Either 1 or -1, multiplied into every horizontal offset and into the parent's x scale. Only
    /// CheckNeedReflect sets it to -1, and only ResetData sets it back to 1.
    /// </summary>
    private int needReflect = 1;

    public static CarTagMgr me;

    public Camera carTagCarmara;

    private OceanMainCamera oceanMainCamera;

    /// <summary>
    /// False until the first button selection builds the panel in PlayRect; later selections only
    /// rebuild its contents.
    /// </summary>
    private bool haveShowImageRect = false;

    /// <summary>
    /// Width of one page of scroll content, captured before UpdateContainer multiplies it by the
    /// item count.
    /// </summary>
    private float contentOriginSize;

    private Vector3 carTagParentRawScale;
    /// <summary>
    /// Static, so every instance shares this flag.
    /// </summary>
    public static bool isfullscreen = false;
    /// <summary>
    /// Panel position recorded by PlayRect and restored by ExitFullScreen.
    /// </summary>
    private Vector2 m_TweenContainerOriginPos;

    public CarQuitAnimationEvent carQuit;

    public bool carAnimationPlayed = false;
    public bool hasCarEffect { get { return tagConfig != null; } }
    void Start()
    {
        
    }
    /// <summary>
    /// Stores this as me first. If the requested type is already active, CheckInOutState undoes a
    /// pending stop and nothing is rebuilt. Otherwise the config is chosen before any positioning,
    /// because GetRightWorldPos reads it.
    /// </summary>
    public void Enter(Vector3 enterPos,ObjectType type)
    {
        CarTagMgr.me = this;
        if (CheckInOutState(type))
        {
            return;
        }
        SetCurConfig(type);
        CheckNeedReflect(enterPos);
        if (oceanMainCamera == null)
        {
            oceanMainCamera = FindObjectOfType<OceanMainCamera>();
        }
        oceanMainCamera.PushCanves(OceanMainCamera.CanvasType.CarTagCanvas);

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        if(FrameStateMgr._Instance.GetCurrentSceneName() == "Timeline")
        {
            var tmpPanel = FindObjectOfType<ShowDetailPanel>();
            if (tmpPanel != null)
            {
                DestroyImmediate(tmpPanel.gameObject);
            }
        }
        if (!isExsited)
        {
            // Clears what a previous overlay left behind before building: effects, buttons, the
            // full-screen backdrop and the panel container.
            RemoveEffects();RemoveBtns();ResetBg2();RemoveCarContainer();
            if(carQuit != null)
            {
                carQuit.Stop();
                carAnimationPlayed = false;
            }

            bg.sprite = tagConfig.bg;


            rootScrPos = enterPos;
            carTagParent.transform.position = GetRightWorldPos(enterPos);
            // The raw scale is saved before mirroring so that ResetData can restore it; with
            // needReflect -1 only x is negated.
            var scale = carTagParent.transform.localScale;
            carTagParentRawScale = scale;
            scale.x *= needReflect;
            carTagParent.transform.localScale = scale;

            GameObject circular = GameObject.Instantiate(tagConfig.circular, carTagParent.transform);


            // Buttons sit btnsFromRootDistance from the root in the mirrored direction. For
            // example, root x 1500, distance 200 and needReflect -1 give 1300.
            float xPos = enterPos.x + tagConfig.btnsFromRootDistance * needReflect;
            carTagBtnsRect.anchoredPosition = new Vector2(xPos, enterPos.y);

            circular.transform.localPosition = Vector3.zero;


            // Starts the stage clock, so PlayRadi runs on the first UpdatePos after
            // circularNextInteral seconds.
            freshTime = Time.realtimeSinceStartup;
            curInternalTime = tagConfig.circularNextInteral;
            nextCall = PlayRadi;

            isExsited = true;

            float dis = enterPos.x + tagConfig.logoRootDis * needReflect;
            carLogoParent.anchoredPosition = new Vector2(dis,enterPos.y);

            m_carLogo.SetAlpahZero();
            m_carLogo.sr.sprite = tagConfig.logoImage;
            StartCoroutine(PlayLogo(enterPos));
        }
    }
    /// <summary>
    /// Undoes what Stop's completed branch did: it re-shows the two hidden children, stops the quit
    /// animation and tweens the logo back to logoDisFromRoot. It then returns true so that Enter
    /// skips rebuilding.
    /// </summary>
    bool CheckInOutState(ObjectType type)
    {
        if(tagConfig!=null && tagConfig.objType == type)
        {
            carTagParent.transform.GetChild(0).gameObject.SetActive(true);
            carTagParent.transform.GetChild(1).gameObject.SetActive(true);
            if (carQuit != null)
            {
                carQuit.Stop();
                carAnimationPlayed = false;
            }
            Vector2 end = new Vector2(tagConfig.logoDisFromRoot * needReflect, m_carLogo.rt.anchoredPosition.y);
            iTween.ValueTo(m_carLogo.gameObject, iTween.Hash("from", m_carLogo.rt.anchoredPosition, "to", end, "time", 0.5f, "easeType", iTween.EaseType.linear, "onupdatetarget", this.gameObject, "onupdate", "TweenLogoImage"));

            return true;
        }
        return false;
    }

    void ResetBg2()
    {
        bg2.gameObject.SetActive(false);
    }
    void ShowBg2()
    {
        bg2.gameObject.SetActive(true);
    }
    /// <summary>
    /// Switching to another type while an overlay exists calls ResetData, which clears isExsited so
    /// Enter rebuilds with the new config. Both branches leave full screen by restoring the hidden
    /// pieces. If no config matches, tagConfig keeps its previous value.
    /// </summary>
    void SetCurConfig(ObjectType type)
    {
        if(tagConfig != null)
        {
            if(tagConfig.objType != type)
            {
                for(int i = 0;i< tagConfigs.Length;++i)
                {
                    var config = tagConfigs[i];
                    if(type == config.objType)
                    {
                        tagConfig = config;
                        break;
                    }
                }
                if (isExsited)
                {
                    ResetData();
                    if (isfullscreen)
                    {
                        carTagParent.gameObject.SetActive(true);
                        carTagBtnsRect.gameObject.SetActive(true);
                        carLogoParent.gameObject.SetActive(true);

                        ResetBg2();
                        isfullscreen = false;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < tagConfigs.Length; ++i)
            {
                var config = tagConfigs[i];
                if (type == config.objType)
                {
                    tagConfig = config;

                    if (isfullscreen)
                    {
                        carTagParent.gameObject.SetActive(true);
                        carTagBtnsRect.gameObject.SetActive(true);
                        carLogoParent.gameObject.SetActive(true);

                        ResetBg2();
                        isfullscreen = false;
                    }
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Sets -1 for positions at or right of screen centre, such as x 960 on a 1920-wide screen.
    /// </summary>
    void CheckNeedReflect(Vector3 pos)
    {
        if (pos.x >= Screen.width/2)
        {
            needReflect = -1;
        }
    }
    /// <summary>
    /// Waits logoAnimStartTime seconds, then slides the logo out by logoDisFromRoot in the mirrored
    /// direction. The check skips a logo that has been destroyed meanwhile.
    /// </summary>
    IEnumerator PlayLogo(Vector3 entorPos)
    {
        yield return new WaitForSeconds(tagConfig.logoAnimStartTime);

        if (m_carLogo)
        {
            m_carLogo.PlayAnim(tagConfig.logoDisFromRoot, 0.57f, needReflect);
        }
    }
    /// <summary>
    /// Stage two spawns the radiation effect under the parent and schedules PlayArrow after
    /// raditionNextInteral.
    /// </summary>
    void PlayRadi()
    {
        GameObject.Instantiate(tagConfig.radition, carTagParent.transform);
        freshTime = Time.realtimeSinceStartup;

        curInternalTime = tagConfig.raditionNextInteral;
        nextCall = PlayArrow;
    }

    /// <summary>
    /// Stage three builds one hidden button and one arrow per info and centres the column
    /// vertically. With no infos nothing is built and nextCall stays PlayArrow.
    /// </summary>
    void PlayArrow()
    {
        if (tagConfig.infos != null && tagConfig.infos.Count > 0)
        {
            int count = tagConfig.infos.Count;

            float btHeight = tagConfig.btnPrefab.GetComponent<RectTransform>().sizeDelta.y;
            // For example, height 40, gap 10 and 3 buttons give a total of 140 and a first y of 70
            // - 20 = 50, followed by 0 and -50.
            float totalHeight = btHeight * count + tagConfig.btnGap * (count - 1);

            float halfTotal = totalHeight / 2;
            float halfBt = btHeight / 2;

            float firstYPos = halfTotal - halfBt;

            for (int i = 0; i < count; ++i)
            {
                GameObject bt = GameObject.Instantiate(tagConfig.btnPrefab, carTagBtnsRect.transform);
                bt.SetActive(false);
                RectTransform rct = bt.GetComponent<RectTransform>();
                rct.anchoredPosition = new Vector2(rct.anchoredPosition.x, firstYPos - (tagConfig.btnGap + btHeight) * i);
                Text text = bt.GetComponentInChildren<Text>(true);
                text.text = tagConfig.infos[i].btnName;


                // An arrow is added for every info, so arrows[i] pairs with the button given index
                // i.
                CarTagBtn carbtn = bt.GetComponent<CarTagBtn>();
                if (carbtn)
                {
                    carbtn.mgr = this;
                    carbtn.index = i;
                    carTagBtns.Add(carbtn);
                }
                GameObject ar = GameObject.Instantiate(tagConfig.arrow, carTagParent.transform);


                // The arrow keeps its prefab x but takes its button's world y, converted through
                // the tag camera's screen point at the config depth.
                var pos = ar.transform.position;
                pos.y = GetRightWorldPos(carTagCarmara.WorldToScreenPoint(bt.transform.position)).y;
                ar.transform.position = pos;

                arrows.Add(ar.transform);

            }
            freshTime = Time.realtimeSinceStartup;
            curInternalTime = tagConfig.arrowMoveInternal;
            nextCall = PlayButton;



        }
    }
    /// <summary>
    /// Stage four reveals and animates every button, then schedules Complete with a zero interval
    /// so it runs on the next UpdatePos.
    /// </summary>
    void PlayButton()
    {

        for (int i = 0; i < carTagBtns.Count; ++i)
        {
            carTagBtns[i].MovePos(needReflect);
            carTagBtns[i].gameObject.SetActive(true);

            carTagBtns[i].PlayAnim();

        }

        freshTime = Time.realtimeSinceStartup;
        curInternalTime = 0;
        nextCall = Complete;
    }
    /// <summary>
    /// Final stage. With supportDefaultOpen it presses the first tracked button, so at least one
    /// button must exist.
    /// </summary>
    void Complete()
    {
        if (tagConfig.supportDefaultOpen)
        {
            carTagBtns[0].ManualDown();
        }
        completeAnim = true;
    }
    /// <summary>
    /// Runs on the first selection. It spawns the frame effect and the scroll panel, then wires the
    /// panel's double-click back to this manager.
    /// </summary>
    void PlayRect()
    {
        haveShowImageRect = true;
        GameObject rectAngle = GameObject.Instantiate(tagConfig.rectAngle, carTagParent.transform);
        if (rectAngle)
        {
            GameObject container = GameObject.Instantiate(tagConfig.rectContainer, carTagUIContainer.transform);
            m_ContainerImageRect = container.GetComponent<RectTransform>();
            // The offset is added before mirroring. For example, x 0, distance 300 and needReflect
            // -1 give -300.
            m_ContainerImageRect.anchoredPosition = new Vector2((m_ContainerImageRect.anchoredPosition.x + tagConfig.containerFromBtnDistance) * needReflect, m_ContainerImageRect.anchoredPosition.y);
            m_TweenContainerOriginPos = m_ContainerImageRect.anchoredPosition;
            containerImageScrollRect = m_ContainerImageRect.GetComponent<ScrollRect>();
            PQDoubleClick doubleClick = m_ContainerImageRect.GetComponent<PQDoubleClick>();
            doubleClick.carTagMgr = this;
            // Read before UpdateContainer widens the content.
            contentOriginSize = containerImageScrollRect.content.sizeDelta.x;
            carTagContainerLabel = containerImageScrollRect.transform.Find("TagLabs") as RectTransform;
            UpdateContainer();
        }

    }
    /// <summary>
    /// Rebuilds the panel for the selected button's resources. It destroys the old items and
    /// labels, resets the scroll to the start and sizes the content to one page per resource.
    /// </summary>
    public void UpdateContainer()
    {
        if (videoPlayers != null)
        {
            Array.Clear(videoPlayers, 0, videoPlayers.Length);
        }
        RemoveContainerImages();
        Resources.UnloadUnusedAssets();
        this.curVideoPlayer = null;
        containerImageScrollRect.horizontalNormalizedPosition = 0;
        containerImageScrollRect.content.anchoredPosition = Vector2.zero;
        // Depends on carTagSelectBtn being set; SetSelectBtn assigns it before calling here.
        UnityEngine.Object[] curDatas = tagConfig.infos[carTagSelectBtn.index].showResources;
        int infoCount = curDatas.Length;
        videoPlayers = new VideoPlayer[infoCount];
        // For example, a page width of 800 with 3 resources gives content 2400 wide.
        containerImageScrollRect.content.sizeDelta = new Vector2(contentOriginSize * infoCount, containerImageScrollRect.content.sizeDelta.y);

        for (int i = 0; i < infoCount; ++i)
        {
            var info = curDatas[i];
            if (info is Sprite)
            {
                GameObject image = GameObject.Instantiate(tagConfig.rectContainerItemSprite, containerImageScrollRect.content);

                Image imageUI = image.GetComponent<Image>();
                imageUI.sprite = info as Sprite;
            }
            else if (info is VideoClip)
            {
                GameObject video = GameObject.Instantiate(tagConfig.rectContainerItemVideo, containerImageScrollRect.content);
                RectTransform videoRect = video.GetComponent<RectTransform>();
                // Each clip renders into its own RenderTexture, sized from the item rect and shown
                // through the item's RawImage.
                RenderTexture renderTexture = new RenderTexture((int)videoRect.sizeDelta.x, (int)videoRect.sizeDelta.y, 0);
                VideoPlayer player = video.GetComponent<VideoPlayer>();
                player.targetTexture = renderTexture;
                player.clip = info as VideoClip;
                videoPlayers[i] = player;

                RawImage rimage = video.GetComponent<RawImage>();


                rimage.texture = renderTexture;
            }

            // A label is added for every resource of any type, so label i matches videoPlayers[i];
            // slots that are not videos stay null.
            GameObject label = GameObject.Instantiate(tagConfig.rectContainerTagLable, carTagContainerLabel);
            label.name = "label" + i;
        }
        //默认选中
        UpdateCarTagLabel(0);
    }

    /// <summary>
    /// Marks label childIndex as selected and restores the previously selected label's default
    /// sprite. It then pauses the current video and plays the one at this index, if any.
    /// Out-of-range indexes do nothing.
    /// </summary>
    public void UpdateCarTagLabel(int childIndex)
    {
        if (childIndex >= carTagContainerLabel.childCount)
        {
            return;
        }
        Transform t = carTagContainerLabel.GetChild(childIndex);
        if (t)
        {
            Image img = t.GetComponent<Image>();
            img.sprite = tagConfig.labelSelectImage;
            if (carTagSelectLable != null && carTagSelectLable != img)
            {
                carTagSelectLable.sprite = tagConfig.labelDefaultImage;
            }
            carTagSelectLable = img;


            if (curVideoPlayer != null)
            {
                curVideoPlayer.Pause();
            }

            if (videoPlayers != null && videoPlayers[childIndex] != null)
            {
                videoPlayers[childIndex].Play();
                this.curVideoPlayer = videoPlayers[childIndex];
            }

        }


    }
    /// <summary>
    /// Unlike UpdateCarTagLabel, this neither pauses the current player nor changes label sprites.
    /// </summary>
    public void PlayVideo(int childIndex)
    {
        if (childIndex >= carTagContainerLabel.childCount)
        {
            return;
        }

        if (videoPlayers != null && videoPlayers[childIndex] != null)
        {
            Debug.Log(" child  Index : " + childIndex);
            videoPlayers[childIndex].Play();
            this.curVideoPlayer = videoPlayers[childIndex];
        }
    }
    void RemoveContainerImages()
    {
        if (containerImageScrollRect)
        {
            // i is decremented and then incremented, so it stays 0. Each pass destroys the first
            // child until none remain, because DestroyImmediate removes the child at once.
            for (int i = 0; i < containerImageScrollRect.content.childCount; --i, ++i)
            {
                DestroyImmediate(containerImageScrollRect.content.GetChild(i).gameObject);

            }
        }
        if (carTagContainerLabel)
        {
            for (int i = 0; i < carTagContainerLabel.childCount; --i, ++i)
            {
                DestroyImmediate(carTagContainerLabel.GetChild(i).gameObject);
            }
        }
    }
    /// <summary>
    /// Before the sequence completes, this tears down at once. After it completes, it hides two
    /// parent children, slides the logo away and plays the quit animation, whose callback tears
    /// down.
    /// </summary>
    public void Stop()
    {
        

        if (isExsited)
        {
            if (!completeAnim)
            {
                StopTrue();
            }
            else
            {
                carTagParent.transform.GetChild(0).gameObject.SetActive(false);
                carTagParent.transform.GetChild(1).gameObject.SetActive(false);
                // The logo slides to a fixed 560 units, mirrored by needReflect.
                Vector2 end = new Vector2(needReflect * 560, m_carLogo.rt.anchoredPosition.y);

                iTween.ValueTo(m_carLogo.gameObject, iTween.Hash("from", m_carLogo.rt.anchoredPosition, "to", end, "time", 0.5f, "easeType", iTween.EaseType.linear, "onupdatetarget", this.gameObject, "onupdate", "TweenLogoImage"));

                // 全屏
                if (!CarTagMgr.isfullscreen)
                {
                    carQuit.transform.position = carTagParent.transform.position;
                    carQuit.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);
                }
                else
                {
                    // In full screen the quit animation is centred on the screen at double scale.
                    carQuit.transform.position = GetRightWorldPos(new Vector3(Screen.width / 2, Screen.height / 2));
                    carQuit.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                }
                carAnimationPlayed = true;
                
                carQuit.Play(CarCountDownCallback);
            }
        }
        
    }

    /// <summary>
    /// Runs when the quit animation finishes; it clears the flag before the teardown.
    /// </summary>
    void CarCountDownCallback()
    {
        carAnimationPlayed = false;
        StopTrue();
    }
    /// <summary>
    /// Tears down at once and skips the quit animation.
    /// </summary>
    public void ClickStop()
    {
        StopTrue();
    }

    void TweenLogoImage(Vector2 pos)
    {
        m_carLogo.rt.anchoredPosition = pos;
    }

    /// <summary>
    /// Stops all tweens on this object and its children, resets state, drops the config and pops
    /// the canvas that Enter pushed.
    /// </summary>
    void StopTrue()
    {
        iTween.Stop(gameObject, true);
        ResetData();

        tagConfig = null;


        oceanMainCamera.PopCanvas(OceanMainCamera.CanvasType.CarTagCanvas);
    }
    /// <summary>
    /// Clears the built overlay and selection but leaves tagConfig and isfullscreen to the callers.
    /// </summary>
    void ResetData()
    {
        isExsited = false;
        completeAnim = false;
        needReflect = 1;


        carTagParent.transform.localScale = carTagParentRawScale;
        haveShowImageRect = false;
        carTagSelectLable = null;
        RemoveContainerImages();
        containerImageScrollRect = null;
        m_carLogo.rt.anchoredPosition = Vector2.zero;
        arrows.Clear();
        carTagBtns.Clear();
        carTagSelectBtn = null;
        RemoveEffects();
        RemoveBtns();
    }
    void RemoveEffects()
    {
        for (int i = 0; i < carTagParent.transform.childCount; --i, ++i)
        {
            DestroyImmediate(carTagParent.transform.GetChild(i).gameObject);
        }
    }
    void RemoveBtns()
    {
        for (int i = 0; i < carTagBtnsRect.transform.childCount; --i, ++i)
        {
            DestroyImmediate(carTagBtnsRect.transform.GetChild(i).gameObject);
        }
    }
    void RemoveCarContainer()
    {
        if (carTagUIContainer.transform.childCount > 0)
        {
            DestroyImmediate(carTagUIContainer.transform.GetChild(0).gameObject);

        }
    }
    /// <summary>
    /// Does nothing until Enter has built an overlay. It advances a stage when its interval has
    /// passed, then moves the root, quit animation, buttons and logo to pos.
    /// </summary>
    public void UpdatePos(Vector3 pos)
    {
        if (isExsited)
        {
            if (!completeAnim)
            {
                // For example, with freshTime 10.0 and interval 0.5, the stage fires on the first
                // call at 10.5 seconds or later.
                if (Time.realtimeSinceStartup - freshTime >= curInternalTime)
                {
                    if (nextCall != null)
                    {
                        nextCall();
                    }
                }
            }

            carTagParent.transform.position = GetRightWorldPos(pos);
            carQuit.transform.position = carTagParent.transform.position;
            carTagBtnsRect.anchoredPosition = new Vector2(pos.x + tagConfig.btnsFromRootDistance * needReflect, pos.y);
            rootScrPos = pos;

            carLogoParent.anchoredPosition = new Vector2(pos.x + tagConfig.logoRootDis * needReflect, pos.y);

            // In full screen the container stays centred instead of following the buttons.
            if (!isfullscreen)
            {
                carTagUIContainer.anchoredPosition = carTagBtnsRect.anchoredPosition;
            }
        }
    }
    /// <summary>
    /// Converts a screen point to world space on the tag camera, at the config's distance from the
    /// camera.
    /// </summary>
    Vector3 GetRightWorldPos(Vector3 scrPos)
    {

        Vector3 pos = scrPos;
        pos.z = tagConfig.distanceFromCamera; //相机距离面板
        pos = carTagCarmara.ScreenToWorldPoint(pos);
        return pos;
    }
    /// <summary>
    /// Moves the old arrow back and the new arrow out by arrowMoveDistance in screen x. The first
    /// selection builds the panel; later ones stop running scroll tweens and rebuild its contents.
    /// </summary>
    public void SetSelectBtn(CarTagBtn btn)
    {
        if (carTagSelectBtn != null)
        {
            carTagSelectBtn.Reset();

            Vector2 oldArrowPos = carTagCarmara.WorldToScreenPoint(arrows[carTagSelectBtn.index].position);
            oldArrowPos.x -= tagConfig.arrowMoveDistance * needReflect;
            arrows[carTagSelectBtn.index].position = GetRightWorldPos(oldArrowPos);
        }
        carTagSelectBtn = btn;

        Vector2 newArrowPos = carTagCarmara.WorldToScreenPoint(arrows[carTagSelectBtn.index].position);
        newArrowPos.x += tagConfig.arrowMoveDistance * needReflect;
        arrows[btn.index].position = GetRightWorldPos(newArrowPos);

        if (!haveShowImageRect)
        {
            PlayRect();
        }
        else
        {
            TweenScrollRect oldTween = containerImageScrollRect.GetComponent<TweenScrollRect>();
            if (oldTween != null)
            {
                oldTween.StopAllTween();
            }
            UpdateContainer();
        }
    }
    /// <summary>
    /// Hides the overlay pieces, shows the backdrop and tweens the panel to 3.2 scale at screen
    /// centre over 0.1 seconds.
    /// </summary>
    public void FullScreen()
    {
        carTagParent.gameObject.SetActive(false);
        carTagBtnsRect.gameObject.SetActive(false);
        carLogoParent.gameObject.SetActive(false);
        ShowBg2();
        isfullscreen = true;


        Vector3 fullScale = new Vector3(3.2f, 3.2f, 1f);

        iTween.ValueTo(this.gameObject, iTween.Hash("from", m_ContainerImageRect.localScale, "to", fullScale, "time", 0.1f, "easeType", iTween.EaseType.linear, "onupdatetarget", this.gameObject, "onupdate", "TweenScaleValue"));



        // The panel is a child of carTagUIContainer, so its target is offset by that container's
        // position. For example, a 1920x1080 screen and container (1200, 400) give (-240, 140).
        Vector2 end = new Vector2(Screen.width/2 - carTagUIContainer.anchoredPosition.x, Screen.height /2-carTagUIContainer.anchoredPosition.y);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", m_ContainerImageRect.anchoredPosition, "to", end, "time", 0.1f, "easeType", iTween.EaseType.linear, "onupdatetarget", this.gameObject, "onupdate", "TweenPosValue"));

        if (carQuit != null)
        {
            carQuit.transform.position = GetRightWorldPos(new Vector3(Screen.width / 2, Screen.height / 2));
            carQuit.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        }
    }
    /// <summary>
    /// Receives iTween onupdate values and skips them if the panel no longer exists.
    /// </summary>
    void TweenScaleValue(Vector3 scale)
    {
        if (m_ContainerImageRect)
        {
            m_ContainerImageRect.localScale = scale;
        }
    }
    void TweenPosValue(Vector2 pos)
    {
        if (m_ContainerImageRect)
        {
            m_ContainerImageRect.anchoredPosition = pos;
        }
    }
    public void ExitFullScreen()
    {
        carTagParent.gameObject.SetActive(true);
        carTagBtnsRect.gameObject.SetActive(true);
        carLogoParent.gameObject.SetActive(true);
        ResetBg2();
        isfullscreen = false;

        // Returns to scale 1.2 and the position recorded by PlayRect over 0.1 seconds.
        Vector3 normalScale = new Vector3(1.2f, 1.2f, 1f);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", m_ContainerImageRect.localScale, "to", normalScale, "time", 0.1f, "easeType", iTween.EaseType.linear, "onupdatetarget", this.gameObject, "onupdate", "TweenScaleValue"));

        iTween.ValueTo(this.gameObject, iTween.Hash("from", m_ContainerImageRect.anchoredPosition, "to", m_TweenContainerOriginPos, "time", 0.1f, "easeType", iTween.EaseType.linear, "onupdatetarget", this.gameObject, "onupdate", "TweenPosValue"));

        carTagUIContainer.anchoredPosition = carTagBtnsRect.anchoredPosition;
        if (carQuit)
        {
            carQuit.transform.position = GetRightWorldPos(new Vector2(rootScrPos.x,rootScrPos.y));
            carQuit.transform.localScale = new Vector3(0.45f,0.45f,0.45f);
        }
    }
}
