using UnityEngine;

/// <summary>
/// Shows an item's prefab as its only child; null empties it. The prefab's colliders are kept.
/// </summary>
public class ItemContainer : MonoBehaviour {

    public void SetItem(Item item) {
        // Destroy takes effect at the end of the frame, so the old children still count until then.
        for (int i = 0; i < transform.childCount; i++) {
            Destroy(transform.GetChild(i).gameObject);
        }
        if (item != null && item.prefab != null) {
            var itemInstance = Instantiate(item.prefab);
            itemInstance.transform.SetParent(transform);
            itemInstance.transform.localPosition = Vector3.zero;
            itemInstance.transform.localRotation = Quaternion.identity;
        }
    }
}
