/*
 * Interactable whose DialogAction options use talkerName as the speaker.
 */
using UnityEngine;

public class DialogInteractable : GenericInteractable<DialogAction> {

    public string talkerName;
}
