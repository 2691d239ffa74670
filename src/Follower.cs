/*
 * Moves toward target at speed units per second, and moves no further once within one frame's step
 * of it.
 */
using UnityEngine;

public class Follower : MonoBehaviour {
    public Transform target;
    public float speed;

    public Follower() { }

    public void Update() {
        Vector3 difference = target.position - transform.position;
        if (difference.magnitude > Time.deltaTime * speed) {
            transform.position += difference.normalized * Time.deltaTime * speed;
        }
    }
}
