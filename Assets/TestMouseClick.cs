/*
 * Logs a message when this object's collider is clicked.
 */
using UnityEngine;

public class TestMouseClick : MonoBehaviour
{

    void OnMouseDown()
    {
        Debug.Log("mouse down");
    }
}
