using UnityEngine;

/// <summary>
/// An inventory slot. Its UI Button calls Click to swap the slot's item with the hand's.
/// </summary>
public class ItemButton : MonoBehaviour {
    public ItemContainer itemContainer;

    Item item;

    public Item GetItem() {
        return item;
    }

    public void SetItem(Item item) {
        this.item = item;
        itemContainer.SetItem(item);
    }

    public void IncreaseItemDurability(int amount) {
        item.durability += amount;
    }

    public void Click() {
        // The hand's item is read before the hand takes the slot's item.
        var heldItem = Hand.instance.GetItem();
        Hand.instance.SetItem(item);
        SetItem(heldItem);
    }
}
