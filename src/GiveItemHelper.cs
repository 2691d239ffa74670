using UnityEngine;

public class GiveItemHelper : MonoBehaviour {
    public Item item;
    public string itemTemplate;

    public void GiveItem() {
        // An empty template gives a copy of the stored item.
        var giftItem = itemTemplate == "" ? item.Clone() : ItemDatabase.MakeItem(itemTemplate);
        Hand.instance.GiveItem(giftItem);
    }
}
