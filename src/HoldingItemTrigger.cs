/*
 * Invokes enterEvent when a collider with an Interacter enters this trigger and that interacter
 * has an item tagged itemTag.
 */
using UnityEngine;
using UnityEngine.Events;

public class HoldingItemTrigger : MonoBehaviour {
    public UnityEvent enterEvent;
    public string itemTag;

    public HoldingItemTrigger() { }

    public void OnTriggerEnter(Collider other) {
        Interacter interacter = other.GetComponent<Interacter>();
        if (interacter != null && interacter.HasItemWithTag(itemTag)) {
            enterEvent.Invoke();
        }
    }
}
