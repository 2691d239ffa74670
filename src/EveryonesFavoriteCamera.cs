/*
 * Registers this object's Camera as AdvancedBillboard's shared camera at Start.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EveryonesFavoriteCamera : MonoBehaviour {
	void Start() {
		AdvancedBillboard.camera = GetComponent<Camera>();
	}
}
