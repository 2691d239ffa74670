/*
 * Turns its body to face the shared ball and pushes itself toward it; when the ball hits it, it
 * knocks every rigidbody inside its trigger toward targetLocation. The static ball must be
 * assigned, as PlayingRumpBall does, before FixedUpdate runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayingRump : MonoBehaviour {
	public static Rigidbody ball;
	public Transform targetLocation;
	public float turnForce;
	public float moveSelfForce;
	public float moveOtherForce;
	public float extraGravity;

	List<Rigidbody> targets = new List<Rigidbody>();

	void FixedUpdate() {
		Rigidbody rigidbody = GetComponent<Rigidbody>();

		// Line up with ball
		Vector3 lineup = ball.transform.position - transform.position;
		rigidbody.MoveRotation(Quaternion.LookRotation(lineup.normalized));

		// Move toward the ball on the horizontal plane
		float angle = Mathf.Max(0.0f, Vector3.Dot(lineup.normalized, transform.forward));
		Vector3 horizontalForce = lineup.normalized;
		horizontalForce.y = 0.0f;
		rigidbody.AddForce(horizontalForce.normalized * angle * moveSelfForce);

		// Gravity
		rigidbody.AddForce(Vector3.down * extraGravity, ForceMode.Acceleration);
	}

	public void OnTriggerEnter(Collider other) {
		if (other.attachedRigidbody != null) {
			// Adds one entry per entering collider, so a body with two colliders in the trigger is
			// listed twice.
			targets.Add (other.attachedRigidbody);
		}
	}

	public void OnTriggerExit(Collider other) {
		if (other.attachedRigidbody != null && targets.Contains(other.attachedRigidbody)) {
			targets.Remove(other.attachedRigidbody);
		}
	}

	public void BonkTargets () {
		Vector3 bonkVector = (targetLocation.position - transform.position).normalized;
		// A body destroyed inside the trigger never exits it, so it is dropped here.
		targets.RemoveAll(target => target == null);
		foreach (Rigidbody target in targets) {
			target.AddForce(bonkVector * moveOtherForce, ForceMode.Impulse);
		}
	}

	public void OnCollisionEnter(Collision collision) {
		if (collision.rigidbody == ball) {
			BonkTargets();
		}
	}
}
