/*
 * Keeps the object riding the shared ocean surface: each frame, while the ocean's first check flag
 * is 1, it samples the water height under its x/z position and adds buoyancy. When choppy scale is
 * positive, the sample point is shifted in x by the local choppiness. Otherwise it is pinned to
 * the last computed position.
 */
using UnityEngine;

public class Boyant : MonoBehaviour
{
	private Ocean ocean;
	public float buoyancy;

	private bool hasChoppy;

	Vector3 oldPos;

	// Use this for initialization
	void Start () {

		ocean = Ocean.Singleton;
		if ( ocean.choppy_scale > 0 )
		{
			hasChoppy = true;

		}
		oldPos = transform.position;

	}

	// Update is called once per frame
	void Update () {

		if(ocean.canCheckBuoyancyNow[0] == 1)
		{
			float choppiness = 0;
			if(hasChoppy)
			{
				choppiness = ocean.GetChoppyAtLocation2 ( transform.position.x, transform.position.z );
			}
			float x = transform.position.x;
			float y = ocean.GetWaterHeightAtLocation2( x - choppiness, transform.position.z);

			float z = transform.position.z;

			y += buoyancy;


			transform.position = new Vector3( x, y, z );
			oldPos = transform.position;


		}
		else
		{
			// Restoring oldPos undoes any other movement applied to the transform while checks are
			// paused.
			transform.position = oldPos;
		}




	}
}
