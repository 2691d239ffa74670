using UnityEngine;

/// <summary>
/// Public methods for UnityEvents and other scripts to call on this object.
/// </summary>
public class UnityEventHelper : MonoBehaviour {

    public void DestroyAllChildren() {
        for (int i = 0; i < transform.childCount; i++) {
            Destroy(transform.GetChild(i).gameObject);
        }
    }
}
