/*
 * Drives one dock icon, tied to an AppPackInfo entry by m_keyInAppList. Clicks on the icon and on
 * its minus button go to AppPackInfo.UpdateWhenClick as launch and remove operations.
 * UpdateSettingClick refreshes the name and sprite and toggles the minus button for external apps;
 * ResetStatus hides that button again.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppIconClick : MonoBehaviour
{
	/// <summary>
	/// AppPackInfo sets this right after instantiation, before Start runs, so Start's
	/// UpdateSettingClick already sees the key.
	/// </summary>
	[HideInInspector]
	public int m_keyInAppList;
    public enum OpType {Add = 0, Lanch = 1, Minus = 2 }
    public PQButton AppIconbtn;
    public Image appIconImg;
    public Button MinusBtn;
    public Sprite AddSprite;
    public Text m_AppName;
	public Sprite[] internalImages;

	[HideInInspector]
	public bool isSetUp = false;


	void Start () {
		AppIconbtn.onClick.AddListener (LaunchClick);
		appIconImg = AppIconbtn.gameObject.GetComponent<Image>();        
		MinusBtn.onClick.AddListener (MinusClick);
		UpdateSettingClick ();
	}
	void OnEnable (){
	}
    
	private void LaunchClick(){
		AppPackInfo._Instance.UpdateWhenClick (AppIconClick.OpType.Lanch, m_keyInAppList, transform);
	}

	private void MinusClick(){
		AppPackInfo._Instance.UpdateWhenClick (AppIconClick.OpType.Minus, m_keyInAppList, transform);
	}

	void OnDisable(){
	}

	public void UpdateSettingClick()
	{
		var info = AppPackInfo._Instance.GetAppInfoByIndex (m_keyInAppList);
		if (info.isInteral) {
			m_AppName.text = info.app_name;
			// Built-in entries hold keys 0 upward, so the key doubles as an index into
			// internalImages.
			appIconImg.sprite = internalImages [m_keyInAppList];
			MinusBtn.gameObject.SetActive (false);
		} else {
			m_AppName.text = info.app_name;
			appIconImg.sprite = info.app_image;
			MinusBtn.gameObject.SetActive (!MinusBtn.gameObject.activeSelf);
            
		}
	}

	public void ResetStatus()
	{
		var info = AppPackInfo._Instance.GetAppInfoByIndex (m_keyInAppList);
		if (info.isInteral) {
			return;
		} else {
			MinusBtn.gameObject.SetActive (false);
		}
	}
}
