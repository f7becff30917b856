/*
 * On start, moves this object once along the stored path named PathOne over one second, linearly,
 * after 0.1 s, turning to face along the path.
 */
using UnityEngine;

public class TestItweenPath : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
		Vector3[] path =iTweenPath.GetPath("PathOne");

         iTween.MoveTo(this.gameObject,
            iTween.Hash(
                "path",path,
                "orienttopath",true,
                "lookahead",1,
                "time",1.0f,
                "loopType","none",
                "delay",0.1,
                "easeType",iTween.EaseType.linear
            )
         );
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
