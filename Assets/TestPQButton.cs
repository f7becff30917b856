/*
 * Exposes TestPQBtnClick, which logs this object's name, for hooking to a button event.
 */
using UnityEngine;

public class TestPQButton : MonoBehaviour
{
    public PQButton testBtn;
    // Use this for initialization
    void Start () {
		
	}
    public void TestPQBtnClick()
    {
        Debug.Log("click : " + gameObject.name);
    }
	// Update is called once per frame
	void Update () {
		
	}
}
