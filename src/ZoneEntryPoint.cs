using UnityEngine;

/// <summary>
/// Where the player arrives in a zone. The zone's default entry point has an empty name.
/// </summary>
public class ZoneEntryPoint : MonoBehaviour {
    public string name;

    public static ZoneEntryPoint FindByName(string name) {
        foreach (var point in FindObjectsOfType<ZoneEntryPoint>()) {
            if (point.name == name) {
                return point;
            }
        }
        return null;
    }
}
