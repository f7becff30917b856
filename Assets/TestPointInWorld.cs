/*
 * Logs this object's name followed by its world position every frame.
 */
using UnityEngine;

public class TestPointInWorld : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Debug.Log(gameObject.name + transform.position);
    }
}
