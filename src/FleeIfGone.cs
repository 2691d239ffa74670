/*
 * Invokes callback once, then disables itself, when every object in checkers has been destroyed or
 * left unset.
 */
using UnityEngine;
using UnityEngine.Events;

public class FleeIfGone : MonoBehaviour {
    public GameObject[] checkers;
    public UnityEvent callback;

    public FleeIfGone() { }

    public void Update() {
        // An empty array never fires.
        if (checkers.Length == 0) return;
        foreach (GameObject checker in checkers) {
            if (checker != null) return;
        }
        callback.Invoke();
        enabled = false;
    }
}
