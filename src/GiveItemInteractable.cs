/*
 * Interactable that gives one item, set up at runtime by SetItem.
 */
using UnityEngine;

public class GiveItemInteractable : GenericInteractable<GiveItemAction> {
    
    public void SetItem(Item item, bool destroyGiver) {
		// The hover label becomes the item's name.
		name = item.name;
        this.actions = new GiveItemAction[] { new GiveItemAction(item, destroyGiver) };
    }
}
