/*
 * Writes a frame counter into m_text every frame, starting at 1 on the first Update.
 */
using UnityEngine;
using UnityEngine.UI;
public class TestText : MonoBehaviour {
    public Text m_text;
    // Use this for initialization
    void Start () {
		
	}
	private int m_count = 0;
	// Update is called once per frame
	void Update ()
	{
		m_count++;
		m_text.text = m_count.ToString();
	}
}
