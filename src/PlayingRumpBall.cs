/*
 * Registers this Rigidbody as the single ball that every PlayingRump chases.
 */
using UnityEngine;

public class PlayingRumpBall : MonoBehaviour {
	void Start () {
		PlayingRump.ball = GetComponent<Rigidbody>();
	}
}
