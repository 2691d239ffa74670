/*
 * Base class for objects the player can click or hit with thrown items. Subclasses override
 * Perform and read the item, the interacter and the position from an InteractionContext. A
 * ChuckedThing that touches the object through a trigger or a collision calls Perform with a
 * context built from the thrown item.
 */
using UnityEngine;

public class Interactable : MonoBehaviour {
	public class InteractionContext {
		public Interacter interacter;
		public Item heldItem;
		public Vector3 position;
        public ChuckedThing chuckedThing;

        /// <summary>
        /// After a throw, the thrown object is destroyed; otherwise the item in the player's hand
        /// is destroyed.
        /// </summary>
        public void DestroyItem() {
            if (chuckedThing != null) {
                Destroy(chuckedThing.gameObject);
            }
            else {
                Hand.instance.DestroyHeldItem();
            }
        }
	}

    /// <summary>
    /// Hides the inherited object name. It holds the text shown on hover and in enemy notices.
    /// </summary>
    public string name;
	public virtual void Perform(InteractionContext context) {
		
	}

    /// <summary>
    /// Only objects carrying a ChuckedThing count; any other contact is ignored.
    /// </summary>
    public void OnTriggerEnter(Collider other) {
        var chuckedThing = other.GetComponent<ChuckedThing>();
        if (chuckedThing != null) {
            TouchChuckedThing(chuckedThing, other.transform.position);
        }
    }

    public void OnCollisionEnter(Collision collision) {
        var chuckedThing = collision.collider.GetComponent<ChuckedThing>();
        if (chuckedThing != null) {
            // The first contact point serves as the hit position.
            TouchChuckedThing(chuckedThing, collision.contacts[0].point);
        }
    }

    void TouchChuckedThing(ChuckedThing thing, Vector3 point) {
        var context = new InteractionContext();
        context.interacter = Interacter.instance;
        context.heldItem = thing.GetItem();
        context.position = point;
        context.chuckedThing = thing;
        Perform(context);
    }
}


[System.Serializable]
public class Action {
    public string useItemTag;
    public bool consumeItem;
    public int itemDurabilityDamage;
    public int hurtPlayer;
    public AudioClip sound;
    public string message;

    public virtual void Callback(Interactable.InteractionContext context, Interactable target) {

    }
}
