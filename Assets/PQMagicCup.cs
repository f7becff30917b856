/*
 * Shows a video or still image as a UI graphic on a draggable card, with playback controls, a
 * full-screen mode and a selection shared across every instance. LoadItem starts the NewVideo
 * coroutine, which picks video or image mode by file extension and wires the buttons. Update keeps
 * the mesh and material in step with the media texture and shows the control panel only while the
 * card's parent is enlarged. The static preMagicCup holds the selected card: selecting another one
 * by tap or drag calls SwitchMagicCup on the old one, which tweens it home to originPos and, when
 * done, re-enables its gestures through ITWeenEnd. iTween moves parent_rt by calling
 * TweenParentPosValue by name.
 */
using UnityEngine.UI;
using UnityEngine;
using RenderHeads.Media.AVProVideo;
using TouchScript.Gestures;
using TouchScript.Behaviors;
using System.Collections;
using TouchScript.Gestures.TransformGestures;
using LordeTra;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using UnityEngine.Events;

public class PQMagicCup : MaskableGraphic
{
    /// <summary>
    /// Source of the displayed texture and of playback state; most playback methods dereference it
    /// without a null check.
    /// </summary>
    public MediaPlayer _mediaPlayer;
    [SerializeField]
    public bool _setNativeSize;
    [SerializeField]
    public Texture _defaultTexture;
    private int _lastWidth;
    private int _lastHeight;
    private Texture _lastTexture;
    [SerializeField]
    public LineRenderer lineRenderer;
    [SerializeField]
    public Button playBtn;
    [SerializeField]
    public Button pauseBtn;
    [SerializeField]
    public Button fullScreenBtn;
    [SerializeField]
    public Button smallScreenBtn;
    [SerializeField]
    public Button InfoBtn;
    [SerializeField]
    public Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
    [SerializeField]
    public RectTransform allUIParents;
    [SerializeField]
    public Slider meidaSlider;
    [SerializeField]
    public Animator selectAnimator;
    [SerializeField]
    public Text timeInfo;
    [SerializeField]
    public bool _keepAspectRatio = true;
    [SerializeField]
    public bool _noDefaultDisplay = true;
    [SerializeField]
    public RectTransform parent_rt;
    /// <summary>
    /// Scale tweened onto parent_rt by a tap; any parent scale above 1.9 makes Update show the
    /// control panel.
    /// </summary>
    private Vector3 tapScale = new Vector3(5, 5, 1);
    [SerializeField]
    public Button playerMovieBtn;
    /// <summary>
    /// Cleared by the first play so only that play rewinds; NewVideo leaves a newly opened video at
    /// 60000 ms.
    /// </summary>
    private bool isFirstPlay = true;
    private bool m_CanWiggling;
    /// <summary>
    /// Set by NewVideo; only video cards get the overlay play button toggled in Update.
    /// </summary>
    private bool isVideoObj;

    public bool canWiggling
    {
        get { return m_CanWiggling; }
        set
        {
            // Changes touch wiggleController only when the value differs; Awake writes the backing
            // field directly, so the Wiggle component keeps its authored enabled state until the
            // first real change.
            if (m_CanWiggling != value)
            {
                m_CanWiggling = value;
                if (wiggleController)
                {
                    wiggleController.enabled = value;
                }
            }
        }
    }

    private Wiggle wiggleController;
    private Vector2 originPos;
    private Transformer transformer;
    private TransformGesture transformGesture;
    private TapGesture tapGesture;

    /// <summary>
    /// Taken when full screen opens: preScale from this object and prePos from parent_rt, matching
    /// the two objects that HandleFullScreenBtn tweens.
    /// </summary>
    private Vector3 preScale;
    private Vector2 prePos;
    /// <summary>
    /// Shared by all cups: the one most recently selected. Selecting a different cup sends this one
    /// home first.
    /// </summary>
    private static PQMagicCup preMagicCup = null;
    /// <summary>
    /// Wiggle state from before full screen, restored by SmallScreenTweenEnd.
    /// </summary>
    private bool preWiggleStatus;
    private bool isFullScreen;

    protected override void Awake()
    {
        // Needs parent_rt assigned in the Inspector; an absent Wiggle just leaves the controller
        // null, which the setter checks.
        wiggleController = parent_rt.GetComponent<Wiggle>();
        m_CanWiggling = false;
    }

    protected override void Start()
    {
        // The gesture and transformer components must sit on the direct parent; Start dereferences
        // all three without checks.
        transformGesture = transform.parent.GetComponent<TransformGesture>();
        transformer = transform.parent.GetComponent<Transformer>();
        tapGesture = transform.parent.GetComponent<TapGesture>();
        tapGesture.Tapped += tappedHandler;

        transformGesture.OnTransformStart.AddListener(delegate (Gesture g)
        {
            // Runs only when a drag starts on a cup that is not already selected, so moving the
            // current cup keeps its animation.
            if (preMagicCup != this)
            {
                if (preMagicCup != null)
                {
                    preMagicCup.SwitchMagicCup();
                }
                iTween.Stop(gameObject);
                preMagicCup = this;
                selectAnimator.Play("SelectTip");
                selectAnimator.speed = 1;
                // Raises parent_rt and its two ancestors to last sibling so this cup draws above
                // the others at every level.
                parent_rt.SetAsLastSibling();
                parent_rt.parent.SetAsLastSibling();
                parent_rt.parent.parent.SetAsLastSibling();
                transformer.enabled = true;
                canWiggling = false;
            }
        });
    }

    IEnumerator DisableTest()
    {
        yield return new WaitForSeconds(3f);
        gameObject.SetActive(false);
    }

    private void tappedHandler(object sender, System.EventArgs e)
    {
        // Taps are ignored from the moment full screen opens until SmallScreenTweenEnd clears the
        // flag, including the 0.2 s return.
        if (isFullScreen)
        {
            return;
        }
        if (preMagicCup != this)
        {
            if (preMagicCup != null)
            {
                preMagicCup.SwitchMagicCup();
            }
        }
        canWiggling = false;
        Vector2 newPos = Vector2.zero;
        parent_rt.SetAsLastSibling();
        parent_rt.parent.SetAsLastSibling();
        parent_rt.parent.parent.SetAsLastSibling();
        // Converts the screen centre into parent_rt's parent space, so the tween lands the card
        // centred whatever the canvas scaling.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parent_rt.parent as RectTransform, new Vector2(Screen.width / 2, Screen.height / 2),
            canvas.worldCamera, out newPos);
        iTween.ValueTo(parent_rt.gameObject, iTween.Hash("from", parent_rt.anchoredPosition,
            "to", newPos,
            "time", 0.2f,
            "easeType", iTween.EaseType.linear,
            "onupdatetarget", gameObject,
            "onupdate", "TweenParentPosValue"));
        iTween.ScaleTo(parent_rt.gameObject, iTween.Hash("scale", tapScale, "time", 0.2f, "easetype", "linear"));
        preMagicCup = this;
    }

    public void HandlePlayBtn()
    {
        playBtn.gameObject.SetActive(false);
        pauseBtn.gameObject.SetActive(true);
        // Only the first play rewinds to 0; later plays resume from where the pause left off.
        if (isFirstPlay)
        {
            _mediaPlayer.Control.Seek(0);
            isFirstPlay = false;
        }
        _mediaPlayer.Play();
    }

    public void HandleOutPlayBtn()
    {
        // Same as HandlePlayBtn, and also hides the large overlay button that Update shows while a
        // video is stopped or finished.
        playBtn.gameObject.SetActive(false);
        pauseBtn.gameObject.SetActive(true);
        if (isFirstPlay)
        {
            _mediaPlayer.Control.Seek(0);
            isFirstPlay = false;
        }
        _mediaPlayer.Play();

        playerMovieBtn.gameObject.SetActive(false);
    }

    public void HandlePauseBtn()
    {
        playBtn.gameObject.SetActive(true);
        pauseBtn.gameObject.SetActive(false);
        _mediaPlayer.Control.Pause();
    }

    public bool IsFullScreen
    {
        get { return isFullScreen; }
    }

    public void HandleFullScreenBtn()
    {
        isFullScreen = true;
        fullScreenBtn.gameObject.SetActive(false);
        smallScreenBtn.gameObject.SetActive(true);
        // The position tween moves parent_rt, but the scale tween below scales this object, so
        // both are saved to be undone separately.
        preScale = this.transform.localScale;
        prePos = parent_rt.anchoredPosition;
        // Gestures are off while full screen so the card cannot be dragged or scaled away from the
        // screen-filling layout.
        transformer.enabled = false;
        transformGesture.enabled = false;
        preWiggleStatus = canWiggling;
        canWiggling = false;
        Vector2 newPos = Vector2.zero;
        selectAnimator.speed = 0;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parent_rt.parent as RectTransform, new Vector2(Screen.width / 2, Screen.height / 2),
            canvas.worldCamera, out newPos);
        iTween.ValueTo(parent_rt.gameObject, iTween.Hash("from", parent_rt.anchoredPosition,
            "to", newPos,
            "time", 0.2f,
            "easeType", iTween.EaseType.linear,
            "onupdatetarget", gameObject,
            "onupdate", "TweenParentPosValue"));
        // Chooses a per-axis scale so the graphic covers the screen exactly. Example: a 1920x1080
        // screen, a 400x300 sizeDelta and a parent scale of 2 give 1920/800 = 2.4 and 1080/600 =
        // 1.8, stretching when aspects differ.
        Vector3 targetScale = new Vector3(Screen.width * 1f / (this.rectTransform.sizeDelta.x * parent_rt.localScale.x),
            Screen.height * 1f / (this.rectTransform.sizeDelta.y * parent_rt.localScale.y), 1);
        iTween.ScaleTo(gameObject, iTween.Hash("scale", targetScale, "time", 0.2f, "easetype", "linear"));
    }

    public void HandleSmallScreenBtn()
    {
        fullScreenBtn.gameObject.SetActive(true);
        smallScreenBtn.gameObject.SetActive(false);
        // Gestures and the full-screen flag are restored only in SmallScreenTweenEnd, after the
        // 0.2 s return finishes.
        iTween.ValueTo(parent_rt.gameObject, iTween.Hash("from", parent_rt.anchoredPosition,
                "to", prePos,
                "time", 0.2f,
                "easeType", iTween.EaseType.linear,
                "onupdatetarget", gameObject,
                "onupdate", "TweenParentPosValue",
                "oncompletetarget", gameObject,
                "oncomplete", "SmallScreenTweenEnd"));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", preScale, "time", 0.2f, "easetype", "linear"));
    }

    void SmallScreenTweenEnd()
    {
        transformer.enabled = true;
        transformGesture.enabled = true;
        canWiggling = preWiggleStatus;
        selectAnimator.speed = 1;
        isFullScreen = false;
    }

    void HandleInfoBtn(string pngPath)
    {
        // Negates the x scale, mirroring the button on every press to show whether the image panel
        // is open.
        InfoBtn.transform.localScale = new Vector3(-InfoBtn.transform.localScale.x,
            InfoBtn.transform.localScale.y, InfoBtn.transform.localScale.z);
        imageObject.SetActive(!imageObject.activeSelf);
        if (!string.IsNullOrEmpty(pngPath))
        {
            Debug.Log("pngPath: " + pngPath);
            // Reads the image file through System.Drawing and scans its metadata for the property
            // with Id 40092; only the first match is used.
            System.Drawing.Image img = new Bitmap(pngPath);
            PropertyItem[] list = img.PropertyItems;
            foreach (PropertyItem item in list)
            {
                if (item.Id == 40092)
                {
                    // The property bytes are decoded as UTF-16 little-endian text and copied into
                    // the first Text under imageObject, if any.
                    Debug.Log("pngPath comment:  " + Encoding.Unicode.GetString(item.Value));
                    Text markText = imageObject.GetComponentInChildren<Text>();
                    if (markText)
                    {
                        markText.text = Encoding.Unicode.GetString(item.Value);
                    }
                    break;
                }
            }
            // Releases the file and its graphics handle.
            img.Dispose();
        }
    }

    public GameObject imageObject;
    public void SwitchMagicCup()
    {
        // Gestures stay off while the card travels home; ITWeenEnd turns them back on when the 1.3
        // s tween completes.
        transformer.enabled = false;
        transformGesture.enabled = false;
        // Rewinds the selection animation to its first frame and freezes it there.
        selectAnimator.PlayInFixedTime("SelectTip", 0, 0);
        selectAnimator.speed = 0;
        // originPos is set only by TweenPos; before that call the card returns to (0,0).
        iTween.ValueTo(parent_rt.gameObject, iTween.Hash("from", parent_rt.anchoredPosition,
            "to", originPos,
            "time", 1.3f,
            "easeType", iTween.EaseType.linear,
            "onupdatetarget", gameObject,
            "onupdate", "TweenParentPosValue",
            "oncompletetarget", gameObject,
            "oncomplete", "ITWeenEnd"));
        // Resting scale 2 is above Update's 1.9 threshold, so the control panel stays visible
        // after a cup is sent home.
        iTween.ScaleTo(parent_rt.gameObject, iTween.Hash("scale", Vector3.one * 2, "time", 1.3f, "easetype", "linear"));
    }

    /// <summary>
    /// 魔术杯纹理
    /// </summary>
    public override Texture mainTexture
    {
        get
        {
            // Order of choice: the live media texture, then null when _noDefaultDisplay is set,
            // then _defaultTexture, else Unity's white texture.
            Texture tex = Texture2D.whiteTexture;
            if (HasValidTexture())
            {
                tex = _mediaPlayer.TextureProducer.GetTexture();
            }
            else if (_noDefaultDisplay)
            {
                tex = null;
            }
            else if (_defaultTexture != null)
            {
                tex = _defaultTexture;
            }
            return tex;
        }
    }



    public bool HasValidTexture()
    {
        // GetTexture can return null until the player has produced a frame, which makes the
        // texture count as invalid.
        return _mediaPlayer != null && 
            _mediaPlayer.TextureProducer != null && 
            _mediaPlayer.TextureProducer.GetTexture() != null;
    }

    public void Update()
    {
        // When set, the rect is resized to the texture every frame, overriding any size set
        // elsewhere.
        if (_setNativeSize)
        {
            SetNativeSize();
        }

        // Rebuilds the mesh when the texture reference changes, such as the switch from the
        // default image to the first video frame.
        if (_lastTexture != mainTexture)
        {
            _lastTexture = mainTexture;
            SetVerticesDirty();
        }

        if (HasValidTexture())
        {
            if (mainTexture != null)
            {
                if (mainTexture.width != _lastWidth || mainTexture.height != _lastHeight)
                {
                    _lastWidth = mainTexture.width;
                    _lastHeight = mainTexture.height;
                    SetVerticesDirty();
                }
            }
        }
        // Marked dirty every frame so the material is re-applied with the current media texture.
        SetMaterialDirty();

        if (Application.isPlaying)
        {
            UpdateSlider();
            // Shows allUIParents only while either parent axis is above 1.9; for example scale 5
            // after a tap shows it, scale 1 hides it.
            if (parent_rt.localScale.x > 1.9 || parent_rt.localScale.y > 1.9)
            {
                if (!allUIParents.gameObject.activeSelf)
                {
                    allUIParents.gameObject.SetActive(true);
                }
            }
            else
            {
                if (allUIParents.gameObject.activeSelf)
                {
                    allUIParents.gameObject.SetActive(false);
                }
            }
            if (isVideoObj)
            {
                // The overlay play button shows whenever a video is paused, stopped or finished.
                if (!_mediaPlayer.Control.IsPlaying() || _mediaPlayer.Control.IsFinished())
                {
                    if (!playerMovieBtn.gameObject.activeSelf)
                    {
                        playerMovieBtn.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (playerMovieBtn.gameObject.activeSelf)
                    {
                        playerMovieBtn.gameObject.SetActive(false);   
                    }
                }
            }
        }
    }

    /// <summary>
    /// 更新进度条
    /// </summary>
    void UpdateSlider()
    {
        // Runs only while playing, so the slider and time label stay frozen while paused.
        if (meidaSlider != null && _mediaPlayer != null && _mediaPlayer.Control.IsPlaying())
        {
            // Slider value is current time over duration, both in milliseconds, giving 0 to 1
            // across the clip.
            meidaSlider.value = _mediaPlayer.Control.GetCurrentTimeMs() / _mediaPlayer.Info.GetDurationMs();
            float currentTime = _mediaPlayer.Control.GetCurrentTimeMs();
            float totalTime = _mediaPlayer.Info.GetDurationMs();
            // A NaN duration is shown as 0; an infinite one, as for a stream, is labelled
            // "Infinity".
            if (float.IsNaN(totalTime))
            {
                totalTime = 0;
            }

            // Helper.GetTimeString is given seconds, hence the division by 1000.
            string timeString = Helper.GetTimeString(currentTime / 1000, false);
            string totalTimeString = "Infinity";
            if (!float.IsInfinity(totalTime))
            {
                totalTimeString = Helper.GetTimeString(totalTime / 1000, false);
            }
            timeInfo.text = string.Format("{0}/{1}", timeString, totalTimeString);
        }
    }

    [ContextMenu("Set Native Size")]
    public override void SetNativeSize()
    {
        Texture texCur = mainTexture;
        if (texCur != null)
        {
            // Native size is the texture size times the uvRect fraction; a 1920x1080 texture with
            // uvRect width 0.5 gives 960x1080.
            int w = Mathf.RoundToInt(texCur.width * uvRect.width);
            int h = Mathf.RoundToInt(texCur.height * uvRect.height);
            // Collapsing anchorMax onto anchorMin makes sizeDelta the rect's actual size instead
            // of an offset from stretched anchors.
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(w, h);
        }
    }

    public Rect uvRect
    {
        get { return m_UVRect; }
        set
        {
            if (m_UVRect == value)
            {
                return;
            }
            m_UVRect = value;
            SetVerticesDirty();
        }
    }

    IEnumerator NewVideo(string filePath)
    {
        // Mode is chosen by the path's ending; any other extension is loaded as an image.
        if (filePath.EndsWith(".mp4") || filePath.EndsWith(".avi"))
        {      
            _mediaPlayer.m_AutoStart = true;
            isVideoObj = true;
            _mediaPlayer.OpenVideoFromFile(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL, filePath, false);
            // Opens positioned at 60000 ms; HandlePlayBtn rewinds to 0 on the first play.
            _mediaPlayer.Control.Seek(60000);
            _mediaPlayer.Events.AddListener(OnVideoEvent);
            Material mat = AssetBundleMgr._Instance.LoadAssetFromBundle<Material>("lordetra.common", "PQNormalCupVideoMat");
            // Builds a fresh material from the bundle material's shader only; none of that
            // material's property values are carried over.
            material = new Material(mat.shader);
            playBtn.transform.parent.gameObject.SetActive(true);
            playBtn.gameObject.SetActive(true);
            pauseBtn.gameObject.SetActive(false);
            InfoBtn.gameObject.SetActive(false);

            selectAnimator.PlayInFixedTime("SelectTip", 0, 0);
            selectAnimator.speed = 0;
        }
        else
        {
            isVideoObj = false;
            _mediaPlayer.m_AutoStart = false;
            _noDefaultDisplay = false;
            playBtn.transform.parent.gameObject.SetActive(false);
            InfoBtn.gameObject.SetActive(true);

            selectAnimator.PlayInFixedTime("SelectTip", 0, 0);
            selectAnimator.speed = 0;
            selectAnimator.StopRecording();
            // Image mode loads the file through WWW and waits for it before using the texture;
            // _noDefaultDisplay was cleared above so mainTexture falls back to it.
            WWW www = new WWW("file:///" + filePath);
            yield return www;
            _defaultTexture = www.texture;
        }

        playBtn.onClick.AddListener(HandlePlayBtn);
        pauseBtn.onClick.AddListener(HandlePauseBtn);
        fullScreenBtn.onClick.AddListener(HandleFullScreenBtn);
        smallScreenBtn.onClick.AddListener(HandleSmallScreenBtn);
        // The lambda captures filePath so the info button reads the metadata of the same file that
        // was loaded.
        InfoBtn.onClick.AddListener(()=> { HandleInfoBtn(filePath); });
        playerMovieBtn.onClick.AddListener(HandleOutPlayBtn);
    }

    public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode er)
    {
        // On finishing, the pause button reverts to play; isFirstPlay is already false, so that
        // play does not rewind.
        if (et == MediaPlayerEvent.EventType.FinishedPlaying)
        {
            playBtn.gameObject.SetActive(true);
            pauseBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 通过卡片魔术杯的缩略图打开视频
    /// </summary>
    /// <param name="path"></param>
    public void LoadItem(string path)
    {        
        // Runs as a coroutine because image loading yields until the file has been read.
        StartCoroutine(NewVideo(path));
    }

    public void TweenPos(Vector2 target, float time)
    {
        // Stores the target as the home position that SwitchMagicCup later returns to; completion
        // runs ITWeenEnd to enable gestures.
        originPos = target;
        iTween.ValueTo(parent_rt.gameObject, iTween.Hash("from", parent_rt.anchoredPosition,
            "to", target,
            "time", time,
            "easeType", iTween.EaseType.linear,
            "onupdatetarget", gameObject,
            "onupdate", "TweenParentPosValue",
            "oncompletetarget", gameObject,
            "oncomplete", "ITWeenEnd"));
    }

    private void TweenSelfPos()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", rectTransform.anchoredPosition,
            "to", originPos,
            "time", 1.7f,
            "easeType", iTween.EaseType.linear,
            "onupdatetarget", gameObject,
            "onupdate", "TweenParentPosValue",
            "oncompletetarget", gameObject,
            "oncomplete", "ITWeenEnd"));
    }

    void ITWeenEnd()
    {
        // Shared completion for TweenPos and SwitchMagicCup: re-enables wiggling and all three
        // gesture components.
        canWiggling = true;
        transformer.enabled = true;
        transformGesture.enabled = true;
        tapGesture.enabled = true;
    }

    /// <summary>
    /// Called by iTween by name with each interpolated value, moving parent_rt rather than this
    /// object.
    /// </summary>
    void TweenParentPosValue(Vector2 pos)
    {
        parent_rt.anchoredPosition = pos;
    }

    void TweenSzieValue(Vector2 size)
    {
        this.rectTransform.sizeDelta = size;
    }
}
