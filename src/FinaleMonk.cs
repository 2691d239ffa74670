/*
 * When interacted with, sends the interacter to teleportPoint only if it wears the "hand" glove
 * and "head" hat, wields the "cudgel" and carries no items; otherwise it shows the response text
 * as a dialog.
 */
using UnityEngine;

public class FinaleMonk : Interactable {
    public Transform teleportPoint;
    [TextArea(3, 3)] public string response;

    public FinaleMonk() { }

    public override void Perform(InteractionContext context) {
        Interacter interacter = context.interacter;

        bool wearingHand = interacter.GetGlove() != null && interacter.GetGlove().id == "hand";
        bool wearingHead = interacter.GetHat() != null && interacter.GetHat().id == "head";
        bool holdingCudgel = interacter.GetWeapon() != null && interacter.GetWeapon().id == "cudgel";
        bool noItems = interacter.GetItems().Length == 0;

        // All four conditions must hold, so a missing piece or even one carried item falls through
        // to the dialog.
        if (wearingHand && wearingHead && holdingCudgel && noItems) {
            interacter.TeleportTo(teleportPoint);
            return;
        }

        DialogUI.ShowDialog(string.Empty, response, false);
    }
}
