/*
 * Drives a settings panel with a column of left-side tab buttons. Opening it from a bottom button
 * wires each tab's click and selects the tab at sibling index 1. Each tab click replaces the page
 * in the container with one built by SettingWidget.GetOneWidgetByType. The current widget and the
 * highlighted button are shared state: switching tabs or closing calls the old widget's OnChange
 * and gives the button back its dark color. The panel closes from the close button or from a touch
 * reported outside its rectangle, and a newer instance disposes the previous one in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalSettingMgr : MonoBehaviour {

	[HideInInspector]
	public static GlobalSettingMgr instance;
	public GameObject holderObj;
	public Transform contaniner;
	SettingWidget curWidget;
	Button curSelectBtn;
	public Button[] leftBtns;
	RectTransform panelRectTransform;

	public Text captionText;
	void Awake() {
		if (instance != null) {
			// The older instance's tab listeners, page and panel are cleared before this one takes
			// the static slot.
			instance.Dispose();
		}
		instance = this;
	}


	void Start() {
		holderObj.SetActive(false);
		panelRectTransform = holderObj.transform as RectTransform;
		TouchClickedMeHandler.clickMeEvent += HandleClickMeEvent;
	}

	void Dispose() {
		for (int i = 0; i < leftBtns.Length; i++) {
			leftBtns[i].onClick.RemoveAllListeners();
		}

		if (curWidget != null) {
			curWidget.OnChange();
		}

		curWidget = null;

		if (curSelectBtn != null) {
			curSelectBtn.image.color = new Color(0.1765f, 0.1765f, 0.1765f, 1);
		}
		curSelectBtn = null;

		holderObj.SetActive(false);
	}

	void OnDestroy() {
		TouchClickedMeHandler.clickMeEvent -= HandleClickMeEvent;
	}

	public void HandleBottomSettingBtnClick(Transform docker) {
		AppContainerControl curAppContainerControl = docker.GetComponentInParent<AppContainerControl>();
		// Without an AppContainerControl above the docker the panel stays closed and no listeners
		// are added.
		if (curAppContainerControl == null) {
			Debug.Log("父节点缺少control");
			return;
		}


		holderObj.SetActive(true);
		for (int i = 0; i < leftBtns.Length; i++) {
			Button btn = leftBtns[i];
			// The lambda captures this iteration's btn, so each tab reports itself. These
			// listeners are cleared in Dispose.
			btn.onClick.AddListener(() => {
				HandleBtnClick(btn, btn.transform.GetSiblingIndex());
			});

			if (btn.transform.GetSiblingIndex() == 1) {
				HandleBtnClick(btn, 1);
			}
		}
	}

	/// <summary>
	/// 处理左侧边栏按钮点击
	/// </summary>
	/// <param name="btn">Button.</param>
	/// <param name="siblingIndex">The tab's sibling index.</param>
	void HandleBtnClick(Button btn, int siblingIndex) {
		// Sibling index 0 maps to enum value 1, index 1 to value 2, and so on. For example, the
		// opening call with index 1 gives value 2, so the enum order must follow the button order.
		LeftClickSettingType leftClickSettingType = (LeftClickSettingType)(siblingIndex + 1);
		if (curWidget != null) {
			if (curWidget.widgetType != leftClickSettingType) {
				curWidget.OnChange();
			} else {
				// Clicking the tab that is already selected leaves its page in place instead of
				// rebuilding it.
				return;
			}
		}
			
		curWidget = SettingWidget.GetOneWidgetByType(leftClickSettingType);
		float value = 60f / 255;
		btn.image.color = new Color(value, value, value, 1);
		if (curSelectBtn != null) {
			curSelectBtn.image.color = new Color(0.1765f, 0.1765f, 0.1765f, 1);
		}
		curSelectBtn = btn;
	}

	//点击空白处销毁面板
	void HandleClickMeEvent(Vector2 pos) {
		// Touches are ignored while the panel is hidden, so only an open panel can be closed this
		// way.
		if (holderObj != null && holderObj.activeSelf) {
			if (RectTransformUtility.RectangleContainsScreenPoint(panelRectTransform, pos) == false) {
				Dispose();
			}
		}
	}

	public void HandleCloseBtn() {
		// 关闭面板.
		Dispose();
	}
}
