/*
 * Hurts one Interacter once per second while it stays inside this trigger and shows a message when
 * it enters; an Interacter that is zoning is ignored on enter, on exit and on each tick.
 */
using UnityEngine;

public class DamageField : MonoBehaviour {
	public int damagePerSecond;
	public string enterMessage;

	float damageTimer;
	Interacter interacter;

	public void Update() {
		if (interacter != null) {
			damageTimer -= Time.deltaTime;
			if (damageTimer <= 0.0f && !interacter.isZoning) {
				interacter.Hurt(damagePerSecond);
				// The timer starts at zero and is reset to zero on exit, so damage lands on the
				// first frame inside and then every second.
				damageTimer = 1;
			}
		}
	}

	public void OnTriggerEnter(Collider other) {
		Interacter interacter = other.GetComponent<Interacter>();
		if (interacter != null && !interacter.isZoning) {
			this.interacter = interacter;
			interacter.ShowFailMessage(enterMessage);
		}
	}

	public void OnTriggerExit(Collider other) {
		Interacter interacter = other.GetComponent<Interacter>();
		if (interacter != null && !interacter.isZoning) {
			damageTimer = 0.0f;
			this.interacter = null;
		}
	}
}
