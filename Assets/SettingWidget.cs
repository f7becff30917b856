/*
 * Base class for the settings pages shown in the settings panel's container. GetOneWidgetByType
 * loads the matching prefab from Resources/Prefabs and instantiates it under
 * GlobalSettingMgr.instance.contaniner. It then takes the concrete widget component, records the
 * instance in game and calls OnLoad. OnChange destroys that instance and unloads unused assets. A
 * subclass that overrides OnChange must still call the base version to release the page. For None
 * or any type not listed, the method returns null.
 */
using UnityEngine;

public abstract class SettingWidget : MonoBehaviour {

	protected GameObject game;
	[HideInInspector]
	public LeftClickSettingType widgetType=LeftClickSettingType.None;

	public virtual void OnLoad() {
	}

	public virtual void OnChange() {
		if (game != null) {
			GameObject.Destroy(game);
		}
		Resources.UnloadUnusedAssets();
	}

	public static SettingWidget GetOneWidgetByType(LeftClickSettingType leftClickSettingType) {
		SettingWidget widget = null;
		switch (leftClickSettingType) {
		case LeftClickSettingType.General:
			GameObject generalObj = Resources.Load<GameObject>("Prefabs/GeneralSetting");
			// GlobalSettingMgr.instance must exist here. The prefab must also carry the matching
			// component, because the next lines set fields on what it returns.
			GameObject generalGame=GameObject.Instantiate<GameObject>(generalObj, GlobalSettingMgr.instance.contaniner);
			widget = generalGame.GetComponent<GlobalSetting>();
			widget.game = generalGame;
			widget.OnLoad();
			break;
		case LeftClickSettingType.Tabletop:
			GameObject tabletopObj = Resources.Load<GameObject>("Prefabs/TabletopSetting");
			GameObject tabletopGame=GameObject.Instantiate<GameObject>(tabletopObj, GlobalSettingMgr.instance.contaniner);
			widget = tabletopGame.GetComponent<TabletopSetting>();
			widget.game = tabletopGame;
			widget.OnLoad();
			break;
		case LeftClickSettingType.Timeline:
			GameObject timelineObj = Resources.Load<GameObject>("Prefabs/TimelineSetting");
			GameObject timelineGame=GameObject.Instantiate<GameObject>(timelineObj, GlobalSettingMgr.instance.contaniner);
			widget = timelineGame.GetComponent<TimelineSetting>();
			widget.game = timelineGame;
			widget.OnLoad();
			break;
		case LeftClickSettingType.ObjectDetection:
			GameObject objDetectionObj = Resources.Load<GameObject>("Prefabs/ObjectDetectionSetting");
			GameObject objDetectionGame=GameObject.Instantiate<GameObject>(objDetectionObj, GlobalSettingMgr.instance.contaniner);
			widget = objDetectionGame.GetComponent<ObjectDetectionSetting>();
			widget.game = objDetectionGame;
			widget.OnLoad();
			break;
		case LeftClickSettingType.PhoneIdentify:
			GameObject phoneIdentifyObj = Resources.Load<GameObject>("Prefabs/PhoneIdentifySetting");
			GameObject phoneIdentifyGame = GameObject.Instantiate<GameObject>(phoneIdentifyObj, GlobalSettingMgr.instance.contaniner);
			widget = phoneIdentifyGame.GetComponent<LordeTra.Phone.PhoneIdentifySetting>();
			widget.game = phoneIdentifyGame;
			widget.OnLoad();
			break;
		}

		return widget;
	}
}
