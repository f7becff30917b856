/*
 * A single row in the working-folder list. It shows the folder name for m_PathIndex, joins its
 * parent's ToggleGroup, and reports its index to the form manager as the temporary selection when
 * it is switched on.
 */
using LordeTra;
using UnityEngine;
using UnityEngine.UI;

public class WorkingDirItem : MonoBehaviour
{
    [System.NonSerialized]
    public int m_PathIndex;
    public Toggle m_toggle;
    public Text m_dirText;

    ToggleGroup toggleGroup;
    void Start()
    {
        m_dirText.text = FormMgr._Instance.GetShowDirNameByIndex(m_PathIndex);

        toggleGroup = transform.parent.GetComponent<ToggleGroup>();
        m_toggle.onValueChanged.AddListener(HandleToggleClick);
        m_toggle.group = toggleGroup;

        // m_PathIndex must already be set when Start runs. Switching the row on here also fires
        // HandleToggleClick, which records the same index again.
        if (m_PathIndex == FormMgr._Instance.m_tempSelectToggleIndex)
        {
            m_toggle.isOn = true;
        }
    }


    void HandleToggleClick(bool isOn)
    {
        if (isOn)
        {
            FormMgr._Instance.ChangeToggleTempSelectIndex(m_PathIndex);
        }

    }

}
