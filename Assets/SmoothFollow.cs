using UnityEngine;

/// <summary>
/// Each physics step eases the object toward a point height above and distance behind target, in
/// target's own space, and turns it to face target; Escape quits.
/// </summary>
public class SmoothFollow : MonoBehaviour {

	public Transform target;

	public float distance = 3f;
	public float height = 3f;
	public float damping = 5f;
	public bool smoothRotation = true;
	public float rotationDamping = 10f;

	private void FixedUpdate () {

		Vector3 wantedPosition = target.TransformPoint( 0,height, -distance);
		// Lerp by deltaTime × damping closes that share of the gap per step; at a 0.02 s step and
		// damping 5, one tenth.
		transform.position = Vector3.Lerp( transform.position, wantedPosition, Time.deltaTime * damping);

		if (smoothRotation) {
			Quaternion wantedRotation = Quaternion.LookRotation( target.position - transform.position, target.up);
			transform.rotation = Quaternion.Slerp (transform.rotation, wantedRotation, Time.deltaTime * rotationDamping);
		} else transform.LookAt( target, target.up);
	}
	private void Update(){
		if(Input.GetKeyDown(KeyCode.Escape)){
			Application.Quit();
		}
	}
}
