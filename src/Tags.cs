/*
 * Keeps a string array on the object and returns that same array from AsArray.
 */
using UnityEngine;

public class Tags : MonoBehaviour {
    public string[] tags;

    public string[] AsArray() {
        return tags;
    }
}
