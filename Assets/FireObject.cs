/*
 * Each frame, checks whether any touch lies within radius pixels of this object's screen position.
 * The first such touch is turned into a world point 100 units in front of the camera, and a red
 * debug line is drawn to it.
 */
using UnityEngine;

public class FireObject : MonoBehaviour {
    private ParticleSystem fireItem;
    private ParticleSystem prefab;

    [System.NonSerialized]
    private Vector3 mousePos;
    [System.NonSerialized]
    private Vector3 mouseWorldPos;
    public float radius = 30.0f;
    private Vector3 pointDir;

    private bool showFlyObject = false;
    private Vector3 originEuler;

    // Use this for initialization
    void Start () {
        prefab = Resources.Load<ParticleSystem>("Prefabs/FlyObject");
    }
    
    // Update is called once per frame
    void Update () {
        Vector2 currentPoint = Camera.main.WorldToScreenPoint(transform.position);
        // Reset every frame, so it is true only in frames that have a matching touch.
        showFlyObject = false;
        foreach (var touch in Input.touches)
        {
            // The z value is 0, so the magnitude is the screen distance; an object at (500,300)
            // and a touch at (520,320) give about 28.3, which is within the default radius of 30.
            pointDir = touch.position - currentPoint;
            if (pointDir.magnitude <= radius)
            {
                mousePos = touch.position;
                mousePos.z = 100;
                mouseWorldPos = Camera.main.ScreenToWorldPoint(mousePos);
                Debug.DrawLine(transform.position, mouseWorldPos, new Color(1, 0, 0));
                showFlyObject = true;



                break;
            }
        }

    }
}
