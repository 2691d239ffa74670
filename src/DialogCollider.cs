/*
 * Among the Talkers inside this trigger, picks the one most directly ahead of the main camera and
 * passes it to DialogUI as the current talker.
 */
using UnityEngine;

public class DialogCollider : MonoBehaviour {
	public DialogUI dialogUI;

	Talker nearestTalker;

	float GetTalkerDistance(Talker other) {
		return (transform.position - other.transform.position).magnitude;
	}

	float GetTalkerDot(Talker other) {
		Vector3 dirToTalker = (other.transform.position - transform.position).normalized;
		return Vector3.Dot(Camera.main.transform.forward, dirToTalker);
	}

	public void OnTriggerStay(Collider other) {
		Talker newTalker = other.gameObject.GetComponent<Talker>();
		if (newTalker != null) {
			// With nothing selected, a newcomer needs a dot above 0.75, about 41 degrees off the
			// view direction; after that, any talker nearer the centre replaces the current one.
			if ((nearestTalker == null && GetTalkerDot(newTalker) > 0.75f) || (nearestTalker != null && GetTalkerDot(newTalker) > GetTalkerDot(nearestTalker))) {
				nearestTalker = newTalker;
				dialogUI.currentTalker = nearestTalker;
			}
		}
	}

	public void OnTriggerExit(Collider other) {
		Talker newTalker = other.GetComponent<Talker>();
		if (newTalker != null && newTalker == nearestTalker) {
			// Only the local choice is cleared; dialogUI.currentTalker keeps its value.
			nearestTalker = null;
		}
	}
}
