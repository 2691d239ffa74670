using UnityEngine;

/// <summary>
/// Holds the scene's item templates; reached through the static instance set in Awake.
/// </summary>
public class ItemDatabase : MonoBehaviour {
    public static ItemDatabase instance;

    public Item[] items;

    void Awake() {
        instance = this;
    }

    /// <summary>
    /// A fresh copy of the template with that id, or null when there is none.
    /// </summary>
    public static Item MakeItem(string id) {
        foreach (var item in instance.items) {
            if (item.id == id) {
                return item.Clone();
            }
        }
        return null;
    }
}
