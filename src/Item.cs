using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item's data. Templates live in ItemDatabase; everything the player carries is a copy.
/// </summary>
[System.Serializable]
public class Item {
    public string id;
    public string name;
    public int durability;
    public GameObject prefab;
    public AudioClip attackSound;
    public AudioClip pickupSound;
    public AudioClip dropSound;
    public List<string> tags;
    public int weaponDamage;

    // Set by ChuckedThing.SetItem: true while the item flies as a held swing.
    [HideInInspector]
    public bool held;

    // Exact match, so an empty tag matches nothing unless the item has an empty tag.
    public bool HasTag(string tag) {
        return tags != null && tags.Contains(tag);
    }

    public Item Clone() {
        var clone = (Item)MemberwiseClone();
        clone.tags = tags != null ? new List<string>(tags) : null;
        return clone;
    }

    public int GetWeaponDamage() {
        return weaponDamage;
    }

    public bool IsHeld() {
        return held;
    }
}
