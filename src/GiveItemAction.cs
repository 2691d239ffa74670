/*
 * Interaction option that hands the player an item and can then destroy the object that gave it.
 * The constructor empties the template and message strings so the stored item is used.
 */
using UnityEngine;

[System.Serializable]
public class GiveItemAction : Action {
    public Item item;
    public string itemTemplate;
    public bool destroyGiver;

    public GiveItemAction(Item item, bool destroyGiver) {
        this.item = item;
        this.destroyGiver = destroyGiver;
        this.useItemTag = "";
        this.itemTemplate = "";
        this.message = "";
    }

    public override void Callback(Interactable.InteractionContext context, Interactable interactable) {
        // An empty template gives the stored item; otherwise a new one comes from ItemDatabase.
        var giftItem = itemTemplate == "" ? item : ItemDatabase.MakeItem(itemTemplate);
        // The item's pickup sound plays only when the action has no sound of its own.
        if (sound == null) {
            Interacter.PlaySound(giftItem.pickupSound);
        }
        Hand.instance.GiveItem(giftItem.Clone());

        if (destroyGiver) {
            Object.Destroy(interactable.gameObject);
        }
    }
}
