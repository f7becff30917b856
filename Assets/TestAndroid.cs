/*
 * Each frame fetches the current Unity activity through JNI, calls two of its methods and shows
 * their results in _Text.
 */
using UnityEngine;
using UnityEngine.UI;
public class TestAndroid : MonoBehaviour
{    
	// Use this for initialization
	void Start () {
		
	}
    public AndroidJavaClass jc = null;
    public AndroidJavaObject jo = null;
    public Text _Text;
    // Update is called once per frame
    void Update () {
        // The last frame's wrappers are released before new ones are made.
        if (jo != null) jo.Dispose();
        if (jc != null) jc.Dispose();
        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // Arguments are 3 and a random integer from 1 to 99.
        int testInt = jo.Call<int>("GetTestNum", new object[] { 3, Random.Range(1, 100) });
        float touchSize = jo.Call<float>("GetFingerTouchSize");
        _Text.text = testInt.ToString() + "size : " + touchSize;
    }
}
