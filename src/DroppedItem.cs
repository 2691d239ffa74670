/*
 * Shows a spinning copy of its item's prefab in the world; when the player interacts without
 * throwing anything, it hands the item to the Hand, plays its sound and removes itself.
 */
using UnityEngine;

public class DroppedItem : Interactable {

	public Transform itemPosition;

	public Item item;
	public string itemTemplate;
	GameObject itemInstance;

	public void Start() {
		// A template name takes precedence; an item set in the inspector is used only when it has
		// both a prefab and a name.
		if (itemTemplate != string.Empty) {
			SetItem(ItemDatabase.MakeItem(itemTemplate));
		} else if (item != null && item.prefab != null && item.name != string.Empty && item.name != null ) {
			SetItem(item);
		}
	}

	public void Update() {
		if (itemInstance != null) {
			itemInstance.transform.rotation *= Quaternion.AngleAxis(20 * Time.deltaTime, Vector3.up);
		}
	}

	public Item GetItem() {
		return item;
	}

	public void SetItem(Item item) {
		this.item = item;
		if (itemInstance != null) {
			Destroy(itemInstance);
		}
		if (this.item != null) {
			itemInstance = Instantiate(item.prefab, itemPosition.position, Quaternion.identity);
			itemInstance.transform.SetParent(transform);
			name = this.item.name;

			// Colliders on the visual copy are removed, so only this object's own colliders
			// remain.
			Collider[] childColliders = itemInstance.GetComponentsInChildren<Collider>();
			foreach (var collider in childColliders) {
				Destroy(collider);
			}
		} else {
			// With no item, only this component is destroyed, not the GameObject.
			Destroy(this);
		}
	}

	public override void Perform (Interactable.InteractionContext context)
	{
		if (context.chuckedThing == null) {
			Hand.instance.GiveItem(item);
			Interacter.PlaySound(item.pickupSound);
			Destroy(gameObject);
		}
	}
}
