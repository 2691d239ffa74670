/*
 * Walks toward a thrown dandelion: a ChuckedThing tagged "dandelion" that enters the trigger
 * becomes the target, and each physics step moves the mouth point toward it on the horizontal
 * plane.
 */
using UnityEngine;

public class Turtle : MonoBehaviour {
	public float moveSpeed;
	public float rotationSpeed;
	public Transform mouthPoint;
	GameObject dandelion;

	public void OnTriggerEnter(Collider other) {
		ChuckedThing chucked = other.GetComponent<ChuckedThing>();
		if (chucked != null && chucked.GetItem().HasTag("dandelion")) {
			dandelion = chucked.gameObject;
		}
	}

	public void FixedUpdate() {
		if (dandelion != null) {
			Rigidbody body = GetComponent<Rigidbody>();

			Vector3 direction = dandelion.transform.position - mouthPoint.position;
			direction.y = 0.0f;
			// Stops within one unit of the target. For example, moveSpeed 2 with 0.02 s steps
			// advances 0.04 units per step, and rotationSpeed 90 turns at most 1.8 degrees per
			// step.
			if (direction.magnitude > 1.0f) {
				GetComponent<Animator>().SetBool("Walking", true);
				body.MovePosition(transform.position + direction.normalized * moveSpeed * Time.fixedDeltaTime);

				Quaternion targetRotation = Quaternion.LookRotation(direction.normalized);
				var currentRotation = Quaternion.RotateTowards(transform.rotation, targetRotation, (Time.fixedDeltaTime * rotationSpeed));
				body.MoveRotation(currentRotation);
			} else {
				GetComponent<Animator>().SetBool("Walking", false);
			}
		}
	}
}
