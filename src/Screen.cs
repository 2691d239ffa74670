using UnityEngine;

/// <summary>
/// The pixel area of the UI where the world camera's picture shows; turns the mouse into rays.
/// </summary>
public class Screen : MonoBehaviour {
    public Camera worldCamera;
    public Rect area;

    public bool IsMouseOver() {
        return area.Contains(Input.mousePosition);
    }

    /// <summary>
    /// The mouse point is mapped from the area to the camera's viewport (0..1 on both axes).
    /// </summary>
    public Ray GetScreenRay() {
        Vector2 point = Rect.PointToNormalized(area, Input.mousePosition);
        return worldCamera.ViewportPointToRay(new Vector3(point.x, point.y, 0));
    }

    /// <summary>
    /// The hit's collider is null when the mouse is off the area or nothing is hit.
    /// </summary>
    public RaycastHit GetHoverRaycast(float distance) {
        var hit = new RaycastHit();
        if (IsMouseOver()) {
            Physics.Raycast(GetScreenRay(), out hit, distance);
        }
        return hit;
    }
}
