/*
 * Component that shows a fixed speaker's dialog through DialogUI, using either the stored response
 * or one passed in.
 */
using UnityEngine;

public class DialogHelper : MonoBehaviour {
    
    public string talkerName;
    [TextArea(3, 3)]
    public string response;
    public bool isQuest;

    public void ShowDialog() {
        DialogUI.ShowDialog(talkerName, response, isQuest);
    }

    public void QuickShowDialog(string response) {
        DialogUI.ShowDialog(talkerName, response, isQuest);
    }
}
