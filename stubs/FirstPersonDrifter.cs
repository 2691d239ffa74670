// Stand-in for FirstPersonDrifter, the community walking controller that the player rig uses:
// walks the player's CharacterController along its forward with the "Vertical" axis unless paused.
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class FirstPersonDrifter : MonoBehaviour {
    public float walkSpeed = 6.0f;
    public bool movementPaused;

    void Update() {
        if (!movementPaused) {
            GetComponent<CharacterController>().SimpleMove(transform.forward * Input.GetAxis("Vertical") * walkSpeed);
        }
    }
}
