/*
 * Spins its object around the world Z axis at speed degrees per second.
 */
using UnityEngine;

namespace LordeTra {
	public class PQRotate : MonoBehaviour {
		public float speed = 1f;

		// Update is called once per frame
		void Update () {
			transform.Rotate (Vector3.forward, Time.deltaTime * speed, Space.World);
		}
	}
}
