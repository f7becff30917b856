/*
 * An empty MonoBehaviour that has no fields or methods.
 */
using UnityEngine;

public class CarClickItemTween : MonoBehaviour {
}
