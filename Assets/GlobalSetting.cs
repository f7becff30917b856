/*
 * Global settings page. It shows and stores the table name that identifies this machine, tells the
 * network layer when that name changes, and offers a quit action that stops the app's singletons
 * before exiting.
 */
using LordeTra;
using LordeTra.Phone;
using UnityEngine;
using UnityEngine.UI;

public class GlobalSetting : SettingWidget
{
    private string path;

    public InputField _inputField;

    public override void OnLoad()
    {
        base.OnLoad();
        GlobalSettingMgr.instance.captionText.text = "Global";
        widgetType = LeftClickSettingType.General;
    }

    public override void OnChange()
    {
        base.OnChange();
    }

    public void QuitApp()
    {
        Boot.me.StopAllCoroutines();
        OceanMainCamera._instace.StopAllCoroutines();
        HttpManager.me.StopAllCoroutines();
        InputManager._Instance.ReleaseByMan();
        NetManager.me.Close();
        Application.Quit();
    }

    // Start is called before the first frame update
    void Start()
    {
        // If no name is stored yet, the host name is shown but not saved, so the first end of
        // editing finds it differs from the empty stored value, then saves and sends it.
        string tableName = PlayerPrefs.GetString("pq_table_name");
        if (!string.IsNullOrEmpty(tableName))
        {
            _inputField.text = tableName;
        }
        else
        {
            Debug.Log("主机名： " + System.Net.Dns.GetHostName());
            _inputField.text = System.Net.Dns.GetHostName();
        }
        
    }

    public void OnInputFieldEndEditor()
    {
        string tableName = _inputField.text;
        // Only a changed name is saved and sent, so ending an edit with the same text sends
        // nothing.
        if (tableName != PlayerPrefs.GetString("pq_table_name"))
        {
            Debug.Log("table name : " + tableName);
            PlayerPrefs.SetString("pq_table_name", tableName);
            PlayerPrefs.Save();
            NetManager.me.SendTableFlag();
        }
    }
}
