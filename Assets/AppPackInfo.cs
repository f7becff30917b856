/*
 * Lazily created singleton that holds the dock's apps in a dictionary keyed by int. Init runs
 * once: it creates a BottomIcons folder under persistentDataPath. It builds the list from built-in
 * names in a Resources asset, then from image files in that folder, each paired with a package
 * name stored in PlayerPrefs. Containers spawn one icon prefab per entry. AddApp and the Minus
 * operation change the list, then UpdateAddOrMinusIcon resizes every AppContainerControl it found
 * and adds or destroys the matching icon.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class AppPackInfo {

	private static AppPackInfo me = null;

	public class AppInfo{
		public Sprite app_image = null;
		public string app_name;
		//该字段为应用真正的apk包名
		public string packageName;
		public string rawFilePath;

		public bool isInteral = false;
	}

	public bool useDefault;
	/// <summary>
	/// Loaded in Init; UpdateAppInfo and the Add path instantiate it.
	/// </summary>
	GameObject AppInfoPrefab;

	public int clickIndex = 0;
	public int emptyNum = 0;
	/// <summary>
	/// Keys can have gaps after removals; new keys come from GetUniqeKey.
	/// </summary>
	public Dictionary<int, AppInfo> App_List = new Dictionary<int, AppInfo> ();
	public int Max_Num = 4;

	public string extexc = "AppManager";
	public string DIR;

	/// <summary>
	/// Looked up on the first add or remove and reused afterwards.
	/// </summary>
	AppContainerControl[] containers;

	private AppPackInfo (){}

	public static AppPackInfo _Instance {
		get { 
			if (me == null) {
				me = new AppPackInfo ();
			}
			return me;
		}
	}

	bool is_Inited = false;
    

	private int m_maxAppCount = 10;
	public int m_MaxAppCount { get { return m_maxAppCount; } }

	public void SetAppPackInfo()
	{
		// Keys run 0, 1, 2… through the built-ins and then the files, which lets AppIconClick
		// index internalImages by key.
		int key = 0;
		if (Application.isPlaying) {
			BottomIconsAsset asset = Resources.Load<BottomIconsAsset> ("BottomIcon/BottomIconsAsset");
			foreach (var item in asset.allBottomIcons) {
				AppInfo info = new AppInfo ();
				// Each entry is "name" or "name,package"; without a comma packageName stays null.
				string[] result = item.Split (new char[]{ ',' });
				info.app_name = result [0];
				if (result.Length == 2) {
					info.packageName = result [1];
				}
				info.isInteral = true;
				App_List.Add (key, info);
				key++;
			}

			if (Directory.Exists (DIR)) {
				string[] files = Directory.GetFiles (DIR);
				if (files.Length != 0) {
					foreach (var item in files) {
						AppInfo info = new AppInfo ();
						var stream = new FileStream (item, FileMode.Open, FileAccess.Read);
						info.rawFilePath = item;
						string filename = Path.GetFileNameWithoutExtension (item);
						// The second comma field of the file name is the app name, e.g.
						// "a,Maps.png" gives "Maps"; files whose name has no package stored in
						// PlayerPrefs are skipped.
						string[] result = filename.Split (new char[]{ ',' });
						info.app_name = result [1];
						info.packageName = GetPackageNameFromPrefs (info.app_name);
						if (string.IsNullOrEmpty (info.app_name) || string.IsNullOrEmpty (info.packageName)) {
							stream.Close ();
							stream.Dispose ();
							continue;
						}
						stream.Seek (0, SeekOrigin.Begin);
						var contents = new byte[stream.Length];
						stream.Read (contents, 0, contents.Length);
						stream.Close ();
						stream.Dispose ();
						var tmpTexture = new Texture2D (1, 1, TextureFormat.RGB24, false);
						tmpTexture.filterMode = FilterMode.Bilinear;
						tmpTexture.Compress (false);
						tmpTexture.LoadImage (contents);//加载iamge后会自动调整texture大小！！
						// The rect is read after LoadImage, so it spans the full decoded image,
						// with a centre pivot and 1 pixel per unit.
						info.app_image = Sprite.Create (tmpTexture, new Rect (0, 0, tmpTexture.width, tmpTexture.height), new Vector2 (0.5f, 0.5f), 1.0f, 1);
						info.isInteral = false;
						App_List.Add (key, info);
						key++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns an empty string when the key is absent, which callers treat as "skip this app".
	/// </summary>
	private string GetPackageNameFromPrefs(string key)
	{
		string result = string.Empty;
		if (PlayerPrefs.HasKey (key)) {
			result = PlayerPrefs.GetString (key);
		}
		return result;
	}

	/// <summary>
	/// Overwrites any earlier value and saves PlayerPrefs to disk straight away.
	/// </summary>
	public void SetPackageNameToPrefs(string key, string value)
	{
		if (PlayerPrefs.HasKey (key))
			PlayerPrefs.DeleteKey (key);
		PlayerPrefs.SetString (key, value);
		PlayerPrefs.Save ();
	}

	public void Init()
	{
		// The lock and is_Inited make every later call return early; a second SetAppPackInfo would
		// add keys that are already present.
		lock (this) {
			if (is_Inited)
				return;
			DIR = Application.persistentDataPath + "/BottomIcons";
			if (!Directory.Exists (DIR)) {
				Directory.CreateDirectory (DIR);
			}
			if (AppInfoPrefab == null)
				AppInfoPrefab = Resources.Load ("Prefabs/AppInfo") as GameObject;
			SetAppPackInfo ();
			//保存参数
			PlayerPrefs.Save();
			is_Inited = true;
		}
	}

	/// <summary>
	/// Spawns one prefab per entry in dictionary enumeration order and tags each with its key;
	/// existing children are left in place.
	/// </summary>
	public void UpdateAppInfo (RectTransform _App_List, AppContainerControl appContainerControl = null) {
		foreach (var item in App_List) {
			GameObject go = GameObject.Instantiate (AppInfoPrefab, _App_List);
			AppIconClick clickApp = go.GetComponentInChildren<AppIconClick>();
			clickApp.m_keyInAppList = item.Key;
			clickApp.AppIconbtn.longPressContainer = appContainerControl;
		}
	}

    ///<summary>
    /// keep with key increasing
    ///   app_name: that is file name
    ///</summary>
    public void AddApp(string appUrl)
	{
		// Names follow the same comma rule as the folder files; an app with no stored package name
		// returns silently, and a name already in the list shows a toast instead.
		string filename = Path.GetFileNameWithoutExtension (appUrl);
		string[] result = filename.Split (new char[]{ ',' });
		AppInfo info = new AppInfo ();
		info.rawFilePath = appUrl;
		info.app_name = result [1];
		info.packageName = GetPackageNameFromPrefs (info.app_name);
		if (string.IsNullOrEmpty (info.packageName)) {
			return;
		}
        foreach (var val in App_List)
		{
			if (info.app_name.CompareTo (val.Value.app_name) == 0) {
				InputManager._Instance.SetOneMessageToToast (AlertManager.AlertType.Weak, "This app has been added", string.Empty);
				return;
			}
		}

		var stream = new FileStream (appUrl, FileMode.Open, FileAccess.Read);
		stream.Seek (0, SeekOrigin.Begin);
		var contents = new byte[stream.Length];
		stream.Read (contents, 0, contents.Length);
		stream.Close ();
		stream.Dispose ();
		var texture = new Texture2D (1, 1);
		texture.filterMode = FilterMode.Bilinear;
		texture.Compress(false);
		texture.LoadImage (contents);//加载iamge后会自动调整texture大小！！
		info.app_image = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f), 1.0f, 1);
		info.isInteral = false;
		// One more than the largest key, e.g. keys {0,1,2,5} give 6; an empty list gives 1.
		int key = GetUniqeKey ();
		App_List.Add (key, info);
		UpdateWhenClick (AppIconClick.OpType.Add, key);
	}

	private int GetUniqeKey()
	{
		int maxKey = 0;
		foreach (var item in App_List) {
			if (item.Key > maxKey) {
				maxKey = item.Key;
			}
		}
		return maxKey + 1;
	}

    /// <summary>
    /// add为增加银行，加适配
    /// minus减少应用，减适配
    /// </summary>
    /// <param name="opType">Op type.</param>
    public void UpdateWhenClick(AppIconClick.OpType opType, int key, Transform appTrans = null)
	{
		// Unknown keys are ignored.
		if (!App_List.ContainsKey (key)) {
			return;
		}
        AppInfo info = App_List[key];
		if (info != null) {
            switch (opType)
            {
                case AppIconClick.OpType.Add:
                    UpdateAddOrMinusIcon(opType, key);
                    break;
                case AppIconClick.OpType.Lanch:
				// External apps go to LoadTagNotice. The built-ins "Setting" and "Hockey" get
				// their own handling only when an icon transform is passed; any other package name
				// is loaded as a scene tag.
				if (!info.isInteral) {
					DeskTagMgr._Instance.LoadTagNotice (info.packageName);
				}else{
					if (info.packageName == "Setting" && appTrans != null) {
						GlobalSettingMgr.instance.HandleBottomSettingBtnClick (appTrans);
					} else if (info.packageName == "Hockey" && appTrans != null) {
						ResourceMgr._Instance.ShowHockey ();
					} else {
						DeskTagMgr._Instance.LoadSceneByTagString (info.packageName);
					}
				}
				break;
			case AppIconClick.OpType.Minus:
				// Built-ins can't be removed. For an external app the image file is deleted so the
				// next Init won't load it again, then the entry and its icons are removed.
				if (info.isInteral) {
					return;
				}
				if (File.Exists(info.rawFilePath)) {
					File.Delete (info.rawFilePath);
				}
				info.app_image = null;
				info.app_name = string.Empty;
				App_List.Remove (key);
				UpdateAddOrMinusIcon (AppIconClick.OpType.Minus, key);
				break;
			}
		}
	}

	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for a missing key.
	/// </summary>
	public AppInfo GetAppInfoByIndex(int key)
	{
		return App_List[key];
	}

	private void UpdateAddOrMinusIcon(AppIconClick.OpType opType, int key)
	{
		Debug.Log ("APP_List Count:" + App_List.Count + "  Op index: " + key);
		// Each container is resized first; SetRightContain reads App_List.Count, so the list must
		// already be updated.
		if (containers == null)
			containers = GameObject.FindObjectsOfType<AppContainerControl> ();
		if (containers != null) {
			for (int i = 0; i < containers.Length; i++) {
                //通过传递的index来进行具体的显示
				containers [i].SetRightContain ();
				switch (opType) {
				case AppIconClick.OpType.Add:
                    GameObject go = GameObject.Instantiate(AppInfoPrefab, containers[i]._App_List);
                    AppIconClick clickApp = go.GetComponentInChildren<AppIconClick>();
					clickApp.m_keyInAppList = key;
					containers [i].m_app_List.Add (clickApp);
					clickApp.AppIconbtn.longPressContainer = containers[i];
                    break;
				case AppIconClick.OpType.Minus:
					// Only the first icon with the matching key is removed from each container,
					// and the search in that container then stops.
					int j = 0;
					while (j < containers[i].m_app_List.Count) {
						var icon = containers [i].m_app_List [j];
						if (icon.m_keyInAppList == key) {
							containers [i].m_app_List.RemoveAt (j);
							GameObject.DestroyImmediate (icon.gameObject);
							break;
						}
						j++;
					}
					break;
				}
			}
		}
	}
}
