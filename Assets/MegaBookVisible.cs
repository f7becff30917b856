/*
 * A component that also runs in edit mode, exposing a float-taking visibility hook.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MegaBookVisible : MonoBehaviour
{
    public void BookVisibility(float visi)
    {
    }
}
