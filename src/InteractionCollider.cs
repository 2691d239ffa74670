/*
 * Collider component that points to the Interactable it belongs to.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class InteractionCollider : MonoBehaviour {

	public Interactable interactable;

}
