using UnityEngine;

public class GiveItemHelper : MonoBehaviour {
    public Item item;
    public string itemTemplate;

    public void GiveItem() {
        // An empty template gives the stored item itself, not a copy.
        var giftItem = itemTemplate == "" ? item : ItemDatabase.MakeItem(itemTemplate);
        Hand.instance.GiveItem(giftItem);
    }
}
