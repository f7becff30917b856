/*
 * Drives an app dock that slides between two vertical positions at the bottom or top of the
 * screen. Start initialises the shared AppPackInfo singleton, widens the container for its app
 * count, spawns the icons and subscribes to button clicks, scene loads and global touch events.
 * Buttons and short vertical swipes near the dock's edge flip isUp and move the dock with a 0.1 s
 * iTween, and isTweening blocks new moves until the tween's completion callback clears it. A long
 * press enters an edit mode that shows the add button and the icons' minus buttons. A touch
 * outside the dock or a scene load leaves that mode through ResetAppStatus.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LordeTra;

public class AppContainerControl : MonoBehaviour
{
	private RectTransform m_container;
	public Image _Log_Image;
	public PQButton m_HomeBtn;
	public Text m_LogoName;	
	public RectTransform _App_List;
	public Button Setting;
	private Image SettingImg;
	public PQButton RotateBtn;
	public Button MoreBtn;
	public Button m_upBtn;
	public Button m_downBtn;
	/// <summary>
	/// For a Down dock, true means it was slid to CurPositionAni.x; for an Up dock, true means
	/// CurPositionAni.y. ResetAppTrans sets it false for Down and true for Up.
	/// </summary>
	public bool isUp = false;
	public Sprite m_OceanSprite;
	public Sprite m_HomeSprite;
	public PQButton m_addAppBtn;

	private RectTransform addAppRect;
	[System.NonSerialized]
	public List<AppIconClick> m_app_List;

    /// <summary>
    /// Chooses the screen edge used for swipe detection and swaps which tween target the up and
    /// down moves use.
    /// </summary>
    public enum PosRota { Up = 1, Down = 2 }

    public PosRota m_posRota;
    /// <summary>
    /// Not a point: x and y are two alternative vertical targets, authored for a 3840x2160 screen
    /// and scaled by CurPositionAni.
    /// </summary>
    public Vector2 PositionAni = new Vector2(152, -152);
	public Vector2 CurPositionAni{
		get{
			// Scaled to the screen: on a 1920x1080 screen the divisors are 2 and 2, giving (76, -76);
			// on 2560x1440 they are 1.5 and 1.5, giving (101.3, -101.3).
			return new Vector2(PositionAni.x / (3840f / Screen.width) , PositionAni.y / (2160f / Screen.height));
		}
	}
	private float Internal = 10;

	private bool startPosFlag = false;
	private float checkTime = 0;
	private LongPressEventTrigger longPressTrigger;
	public LongPressEventTrigger LongPressTrigger { get { return longPressTrigger; } }
    // Use this for initialization
    void Start()
    {
        longPressTrigger = GetComponent<LongPressEventTrigger>();
        m_container = GetComponent<RectTransform>();
		// Init is guarded inside AppPackInfo, so only the first container to start loads the app
		// list; each container still spawns its own icons below.
		AppPackInfo._Instance.Init();
		m_addAppBtn.gameObject.SetActive (false);
		addAppRect = m_addAppBtn.transform as RectTransform;
		// The base width must be captured before SetRightContain, which always widens from it.
		originWidth = m_container.sizeDelta.x;
		SetRightContain ();
		AppPackInfo._Instance.UpdateAppInfo(_App_List, this);
		RotateBtn.onClick.AddListener (HandleRotateBtnClick);
		RotateBtn.longPressContainer = this;
		m_HomeBtn.onClick.AddListener (HandleBackToHome);
		m_HomeBtn.longPressContainer = this;
		FrameStateMgr._Instance.sceneLoadedEvent += OnSceneLoaded;
		m_upBtn.onClick.AddListener (HandleMoveUpClick);
		m_downBtn.onClick.AddListener (HandleMoveDownClick);
		InputManager._Instance.TouchesAdded += HandleAddTouch;
		InputManager._Instance.TouchesRemoved += HandleRemoveTouch;
    }
		
	private float originWidth;
	/// <summary>
	/// Recomputes from the saved base width plus 136 per app, so repeated calls after adds or
	/// removes don't accumulate; e.g. a base of 300 with 5 apps gives 980.
	/// </summary>
	public void SetRightContain(){
		int appCount = AppPackInfo._Instance.App_List.Count;
		float currWidth = originWidth;
		currWidth += appCount * 136;
		m_container.sizeDelta = new Vector2 (currWidth, m_container.sizeDelta.y);
	}
	private void HandleMoreBtnClick(){
		InputManager._Instance.BroastMessage ("com.lordetra.settings.SHOW_MENU_VIEW");
	}

	/// <summary>
	/// Enters edit mode only if it isn't already active and the dock sits at the CurPositionAni.x
	/// position; SettingClick then refreshes every icon and toggles its minus button, and the
	/// camera hook is enabled.
	/// </summary>
	public void OnLongPress(){
		if (m_addAppBtn.gameObject.activeSelf)
			return;
		// && binds tighter than ||, so this reads (Down && isUp) || (Up && !isUp).
		if (m_posRota == PosRota.Down && isUp || m_posRota == PosRota.Up && !isUp) {
			m_addAppBtn.gameObject.SetActive (true);
			SettingClick ();
			isOpendOtherApp = true;
			var camera = GameObject.FindObjectOfType<OceanMainCamera> ();
			if (camera) {
				camera.unityHookMsg.enabled = true;
			}
		}
	}

	public void OnAddAppClick(){
		// The count includes built-in entries, so they count against the cap too.
		if (AppPackInfo._Instance.App_List.Count >= AppPackInfo._Instance.m_MaxAppCount) {
			InputManager._Instance.SetOneMessageToToast (AlertManager.AlertType.Weak, "Can only add up to 10 applications.", string.Empty);
			return;
		}
		// Starts an executable named by extexc in the application base directory; if starting it
		// throws, a toast names it instead.
		try{
			isOpendOtherApp = true;
			InputManager._Instance.StartLanchApp (System.AppDomain.CurrentDomain.BaseDirectory + AppPackInfo._Instance.extexc);
		}catch(System.Exception){
			InputManager._Instance.SetOneMessageToToast (AlertManager.AlertType.Weak, "can not open " + AppPackInfo._Instance.extexc + ".", string.Empty);
		}
	}
	/// <summary>
	/// Toggles only between 0 and 180 degrees; any other current orientation is left unchanged.
	/// </summary>
	private void HandleRotateBtnClick(){
		if (RotateScreenMgr.curRotation == RotateScreenMgr.Orientations.DEGREES_CW_0) {
			RotateScreenMgr.curRotation = RotateScreenMgr.Orientations.DEGREES_CW_180;
			RotateScreenMgr.Rotate (1, RotateScreenMgr.Orientations.DEGREES_CW_180);
		} else if (RotateScreenMgr.curRotation == RotateScreenMgr.Orientations.DEGREES_CW_180) {
			RotateScreenMgr.curRotation = RotateScreenMgr.Orientations.DEGREES_CW_0;
			RotateScreenMgr.Rotate (1, RotateScreenMgr.Orientations.DEGREES_CW_0);
		}
	}
	/// <summary>
	/// Set by edit mode or by launching the app manager; HandleAddTouch clears it when a touch
	/// lands outside the dock and the add button.
	/// </summary>
	public bool isOpendOtherApp = false;
	//向上运动
	private void HandleMoveUpClick(){
		if (alreadyChecked) {
			alreadyChecked = false;
		}
		// Moves are refused with a toast while a temporary scene, the file browser or a scene load
		// is active.
		if (FrameStateMgr._Instance.IsTempScene || MegaBookMgr._Instance.m_isOpenFileBrowser || FrameStateMgr._Instance.IsLoadingScene()) {
			InputManager._Instance.SetOneMessageToToast (AlertManager.AlertType.Weak, "Loading the scene,please wait...", string.Empty);
			return;
		}
		// Ignored mid-tween; TweenTapAlpha clears isTweening when the iTween finishes.
		if (isTweening)
			return;
		// A Down dock rises to the x target and keeps edit state; an Up dock goes to the y target
		// and leaves edit mode through ResetAppStatus.
		if (m_posRota == PosRota.Down) {
			
			if (!isUp) {
				isUp = true;
				isTweening = true;
				TweenTransform (CurPositionAni.x);
				m_upBtn.gameObject.SetActive (false);
				m_downBtn.gameObject.SetActive(true);
				TweenSettingAlpha (1f, 0.1f);
			}
		} else if (m_posRota == PosRota.Up) {
			if (!isUp) {
				isUp = true;
				isTweening = true;
				TweenTransform (CurPositionAni.y);
				m_upBtn.gameObject.SetActive (false);
				m_downBtn.gameObject.SetActive(true);
				TweenSettingAlpha (0f, 0.1f);
				ResetAppStatus ();
			}
		}
	}

	private void HandleMoveDownClick(){
		if (alreadyChecked) {
			alreadyChecked = false;
		}
		if (FrameStateMgr._Instance.IsTempScene || MegaBookMgr._Instance.m_isOpenFileBrowser || FrameStateMgr._Instance.IsLoadingScene()) {
			InputManager._Instance.SetOneMessageToToast (AlertManager.AlertType.Weak, "Loading the scene,please wait...", string.Empty);
			return;
		}
		if (isTweening)
			return;
		// Mirror of HandleMoveUpClick: a Down dock returns to the y target and leaves edit mode,
		// an Up dock returns to x.
		if (m_posRota == PosRota.Down) {
			if (isUp) {
				isUp = false;
				isTweening = true;
				TweenTransform (CurPositionAni.y);
				m_downBtn.gameObject.SetActive (false);
				m_upBtn.gameObject.SetActive(true);
				TweenSettingAlpha (0f, 0.1f);
				ResetAppStatus ();
			}
		} else if (m_posRota == PosRota.Up) {
			if (isUp) {
				isUp = false;
				isTweening = true;
				TweenTransform (CurPositionAni.x);
				m_downBtn.gameObject.SetActive (false);
				m_upBtn.gameObject.SetActive(true);
				TweenSettingAlpha (1f, 0.1f);
			}
		}
	}

	/// <summary>
	/// On every scene load the dock snaps to rest and leaves edit mode, then the logo and caption
	/// are chosen unless the scene is temporary.
	/// </summary>
	private void OnSceneLoaded(string sceneName){
		ResetAppTrans ();
		ResetAppStatus ();
			if (startPosFlag) {
				startPosFlag = false;
			}
		if (!FrameStateMgr._Instance.IsTempScene) {
			if (FrameStateMgr._Instance.IsMainOceanScene) {
				_Log_Image.sprite = m_OceanSprite;
				m_LogoName.text = "RALNOLIO Labs";
			} else {
				m_LogoName.text = "Home";
				_Log_Image.sprite = m_HomeSprite;
			}
		}
	}

	/// <summary>
	/// Sets y straight to PositionAni.y with no tween or screen scaling; a Down dock ends with the
	/// up button shown, an Up dock with the down button shown.
	/// </summary>
	public  void ResetAppTrans(){
		if (m_posRota == PosRota.Down) {
			m_container.anchoredPosition = new Vector2 (m_container.anchoredPosition.x, PositionAni.y);
			TweenSettingAlpha (0f, 0.1f);
			m_upBtn.gameObject.SetActive (true);
			m_downBtn.gameObject.SetActive (false);
			m_addAppBtn.gameObject.SetActive (false);
			isUp = false;
		} else if (m_posRota == PosRota.Up) {
			m_container.anchoredPosition = new Vector2 (m_container.anchoredPosition.x, PositionAni.y);
			TweenSettingAlpha (0f, 0.1f);
			m_upBtn.gameObject.SetActive (false);
			m_downBtn.gameObject.SetActive (true);
			m_addAppBtn.gameObject.SetActive (false);
			isUp = true;
		}
	}
	/// <summary>
	/// Builds the icon list lazily from the children if it is null or empty, then lets each icon
	/// refresh its name and sprite.
	/// </summary>
	private void SettingClick()
	{
		if (m_app_List == null || m_app_List.Count == 0) {
			InitApplist ();
		}
		for (int i = 0; i < m_app_List.Count; i++) {
			m_app_List [i].UpdateSettingClick ();
		}
	}

	/// <summary>
	/// Leaves edit mode: disables the camera hook, hides the add button, clears isOpendOtherApp and
	/// hides each external icon's minus button.
	/// </summary>
	public void ResetAppStatus()
	{
		var camera = GameObject.FindObjectOfType<OceanMainCamera> ();
		if (camera) {
			camera.unityHookMsg.enabled = false;
		}
		if (m_addAppBtn.gameObject.activeInHierarchy) {
			m_addAppBtn.gameObject.SetActive (false);
		}
		isOpendOtherApp = false;
		if (m_app_List == null || m_app_List.Count == 0) {
			InitApplist ();
		}
		for (int i = 0; i < m_app_List.Count; i++) {
			m_app_List [i].ResetStatus ();
		}
	}
	/// <summary>
	/// Takes AppIconClick only from direct children of _App_List, skipping children without one.
	/// </summary>
	private void InitApplist()
	{
		m_app_List = new List<AppIconClick> ();
		for (int i = 0; i < _App_List.childCount; i++) {
			var appView = _App_List.GetChild (i);
			var icon = appView.GetComponent<AppIconClick> ();
			if (icon != null) {
				m_app_List.Add (icon);
			}
		}
	}
    
	private void TapClick()
	{
		if (m_posRota == PosRota.Down) {
			if (!isUp) {
				isUp = true;
				TweenTransform (CurPositionAni.x);
				TweenSettingAlpha (1f, 0.1f);
			}
		} else if (m_posRota == PosRota.Up) {
			if (isUp == true) {
				isUp = false;
				TweenTransform (CurPositionAni.x);
				TweenSettingAlpha (1f, 0.1f);
			}
		}
	}

	private void HandleBackToHome(){
        DeskTagMgr._Instance.LoadSceneByTag(DeskTagMgr.TagType.OceanTag, false);
	}

	/// <summary>
	/// The last touch reported by TouchesAdded; HandleRemoveTouch reacts only when the touch with
	/// that same id ends.
	/// </summary>
	private PQTouch touchStart;
	private bool alreadyChecked = false;

	/// <summary>
	/// While editing, a new touch outside both the dock and the add button ends edit mode; the
	/// touch is then recorded as a swipe start either way.
	/// </summary>
	private void HandleAddTouch(object sender,PQTouchEventArgs e){
		if (isOpendOtherApp) {
			Vector2 position = e.touch.position;
			if (!RectTransformUtility.RectangleContainsScreenPoint (transform as RectTransform, position) && !RectTransformUtility.RectangleContainsScreenPoint (addAppRect, position)) {
				isOpendOtherApp = false;
				alreadyChecked = false;
				if (m_addAppBtn.gameObject.activeInHierarchy) {
					ResetAppStatus ();
				}
			}
		}
		touchStart = e.touch;
	}
	/// <summary>
	/// A swipe counts when it starts within 200 px of the dock's edge and within 255 px of the
	/// horizontal centre, drifts under 25 px sideways and moves over 30 px vertically; e.g. on a
	/// 1920-wide screen the start x must lie between 705 and 1215.
	/// </summary>
	private void HandleRemoveTouch(object sender,PQTouchEventArgs e){
		if (e.touch.id != touchStart.id) {
			return;
		}
		Vector2 endPos = e.touch.position;
		if (m_posRota == PosRota.Down) {
			// Down dock: the swipe must start with y below 200.
			if (touchStart.position.y < 200 && (touchStart.position.x > Screen.width/2-255 && touchStart.position.x < Screen.width/2 + 255) && Mathf.Abs(endPos.x - touchStart.position.x) < 25) {
				if (endPos.y - touchStart.position.y > 30) {
					if (!isUp) {
						m_upBtn.gameObject.SetActive (false);
						m_downBtn.gameObject.SetActive(true);
						isUp = true;
						isTweening = true;
						TweenTransform (CurPositionAni.x);
						TweenSettingAlpha (1f, 0.1f);
					}
				} else if (endPos.y - touchStart.position.y < -30 && isUp) {
					m_upBtn.gameObject.SetActive (true);
					m_downBtn.gameObject.SetActive(false);
					isUp = false;
					isTweening = true;
					TweenTransform (CurPositionAni.y);
					TweenSettingAlpha (0, 0.1f);
					ResetAppStatus ();
				}
			}
		} else if (m_posRota == PosRota.Up) {
			// Up dock: the same test, but the start must lie within 200 px of Screen.height.
			if (touchStart.position.y > Screen.height -200 && (touchStart.position.x > Screen.width/2-255 && touchStart.position.x < Screen.width/2 + 255) && Mathf.Abs(endPos.x - touchStart.position.x) < 25) {
				if (endPos.y - touchStart.position.y > 30) {
					if (!isUp) {
						m_upBtn.gameObject.SetActive (false);
						m_downBtn.gameObject.SetActive(true);
						isUp = true;
						isTweening = true;
						TweenTransform (CurPositionAni.y);
						TweenSettingAlpha (0, 0.1f);
						ResetAppStatus ();
					}
				
				} else if (endPos.y - touchStart.position.y < -30 && isUp) {
					m_upBtn.gameObject.SetActive (true);
					m_downBtn.gameObject.SetActive(false);
					isUp = false;
					isTweening = true;
					TweenTransform (CurPositionAni.x);
					TweenSettingAlpha (1f, 0.1f);
				}
			}
		}
	}

	/// <summary>
	/// Frees unreferenced assets whenever this dock is disabled.
	/// </summary>
	private void OnDisable(){
		Resources.UnloadUnusedAssets ();
	}

	bool isTweening = false;
	/// <summary>
	/// Moves this GameObject's y over 0.1 s linearly; iTween then calls TweenTapAlpha on this
	/// GameObject, which is the only place isTweening is reset.
	/// </summary>
	private void TweenTransform(float y)
	{
		iTween.MoveTo (gameObject, iTween.Hash ("y", y, "time", 0.1f, "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "TweenTapAlpha"));
	}
	private void TweenTapAlpha()
	{
		isTweening = false;
	}
	private void TweenSettingAlpha(float target, float dur)
	{
	}
	
	private void TapTweenTransform(float y)
	{
	}

}
