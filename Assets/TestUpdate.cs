/*
 * Logs the real time since startup, in seconds, every frame.
 */
using UnityEngine;

public class TestUpdate : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () {
		Debug.Log(Time.realtimeSinceStartup);
	}
}
