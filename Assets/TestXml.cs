/*
 * Logs a message once on Start, then logs a counter counting up from 0 each frame.
 */
using Mono.Xml;
using UnityEngine;

public class TestXml : MonoBehaviour
{
    private SecurityParser sp = null;
    // Use this for initialization
    void Start () {
        Debug.Log("return!");
    }

    private int i = 0;
    // Update is called once per frame
    void Update () {
        Debug.Log(i++);
    }
}
