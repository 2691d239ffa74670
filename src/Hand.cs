/*
 * Manages the single item held in hand. It spins the held item's model, shows its durability,
 * consumes it, stacks it into the interacter's item buttons or drops it into the world. Start sets
 * the static instance and empties the hand, so instance is null until then. Hover text is typed
 * out character by character by a coroutine while the skull animator's Talking flag is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Hand : MonoBehaviour {
    public static Hand instance;
    Item heldItem;
    public Transform itemPosition;
    public GameObject droppedItemPrefab;
    public Text hoverText;
    IEnumerator hoverCoro;
    public ItemContainer itemContainer;
    public Animator hoverTextAnimator;
    public Animator skullAnimator;
    public Animator headAnimator;
    public CanvasGroup durabilityGroup;
    public Text durabilityText;

    string currentHoverText;

    GameObject itemInstance;

    public Interacter interacter;

    void Start() {
        instance = this;
        SetItem(null);
    }

    void Update() {
        if (itemInstance != null) {
            itemInstance.transform.rotation *= Quaternion.AngleAxis(20 * Time.deltaTime, Vector3.up);
        }
        if (heldItem != null) {
            // The counter only shows for durability above 1, so an item at 1 shows no number.
            durabilityGroup.alpha = heldItem.durability > 1 ? 1 : 0;
            durabilityText.text = "" + heldItem.durability;
        } else {
            durabilityGroup.alpha = 0;
        }
    }

    public void DestroyHeldItem() { SetItem(null); }

    /// <summary>
    /// Requires a held item; once durability reaches zero or below, the hand is emptied.
    /// </summary>
    public void ConsumeHeldItemDurability(int amount) {
        heldItem.durability -= amount;
        if (heldItem.durability <= 0) {
            DestroyHeldItem();
        }
    }

    ItemButton[] itemButtons { get { return interacter.itemButtons; } }

    /// <summary>
    /// Stacks onto the first button whose item has the same id by passing the durability, with 0
    /// counted as 1. Failing that, it fills the first empty button, with durability 0 raised to 1.
    /// With no button free, it drops the item beside the interacter and shows a message. Example:
    /// storing an "x" with durability 0 when a button already holds "x" passes 1.
    /// </summary>
    public void StoreItem(Item item) {
        foreach (ItemButton button in itemButtons) {
            if (button.GetItem() != null && button.GetItem().id == item.id) {
                button.IncreaseItemDurability(item.durability > 0 ? item.durability : 1);
                return;
            }
        }
        foreach (ItemButton button in itemButtons) {
            if (button.GetItem() == null) {
                if (item.durability == 0) item.durability = 1;
                button.SetItem(item);
                return;
            }
        }
        interacter.ShowFailMessage("no room for\n" + item.name + ",\ndropping :/");
        // Subtracting (0, -0.1, 0) places the drop 0.1 units above the interacter.
        DropItem(item, interacter.transform.position - new Vector3(0, -0.1f, 0));
    }

    public void StoreHeldItem() {
        // Stores before clearing, because SetItem(null) discards the heldItem reference.
        StoreItem(heldItem);
        SetItem(null);
    }

    public void SetItem(Item item) {
        // Grab is triggered and a pending Click reset only when an item arrives; Holding tracks
        // whether anything is held.
        heldItem = item;
        itemContainer.SetItem(item);
        if (item != null) {
            GetComponent<Animator>().SetTrigger("Grab");
            GetComponent<Animator>().ResetTrigger("Click");
        }
        GetComponent<Animator>().SetBool("Holding", item != null);
    }

    public void GiveItem(Item item) {
        StoreItem(item);
    }

    public string GetHoverText() { return currentHoverText; }

    public void SetHoverText(string text) {
        // Only a new non-empty text restarts typing from blank. Repeating the current text, or
        // passing empty or null, just sets Talking false without restarting.
        hoverTextAnimator.SetBool("Visible", text != string.Empty && text != null);
        if (currentHoverText != text && text != string.Empty && text != null) {
            hoverText.text = string.Empty;
            if (hoverCoro != null) {
                StopCoroutine(hoverCoro);
            }
            hoverCoro = IterateHoverText(text);
            StartCoroutine(hoverCoro);
        } else {
            skullAnimator.SetBool("Talking", false);
        }
        currentHoverText = text;
    }

    IEnumerator IterateHoverText(string text) {
        skullAnimator.SetBool("Talking", true);
        float t = 1;
        while (t > 0) {
            // t falls from 1 to 0 in about half a second, so count grows toward Length - 1; a
            // 9-character text at t = 0.5 shows Ceiling(8 * 0.5) = 4 characters. The full text is
            // set after the loop.
            int count = (int)System.Math.Ceiling((text.Length - 1) * (1 - t));
            hoverText.text = text.Substring(0, count);
            t -= Time.deltaTime * 2;
            yield return null;
        }
        hoverText.text = text;
        skullAnimator.SetBool("Talking", false);
        hoverCoro = null;
    }

    public void DropItem(Item item, Vector3 position) {
        GameObject dropped = Instantiate(droppedItemPrefab, position, Quaternion.identity);
        DroppedItem droppedItem = dropped.GetComponent<DroppedItem>();
        droppedItem.SetItem(item);

        Interacter.PlaySound(item.dropSound);
    }

    public Item GetItem() {
        // A held item with an empty or null name is reported as nothing held.
        if (heldItem != null) {
            if (heldItem.name == string.Empty || heldItem.name == null) {
                return null;
            }
        }
        return heldItem;
    }
}
