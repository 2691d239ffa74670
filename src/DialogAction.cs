/*
 * Dialog option: casts the target to DialogInteractable to get the speaker's name, shows its
 * response through DialogUI, then invokes its UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class DialogAction : Action {
    [TextArea(3, 3)]
    public string response;
    public bool isQuest;
    public UnityEvent unityEvent;

    public override void Callback(Interactable.InteractionContext context, Interactable target) {
        var dialog = (DialogInteractable)target;

        DialogUI.ShowDialog(dialog.talkerName, response, isQuest);
        unityEvent.Invoke();
    }
}
