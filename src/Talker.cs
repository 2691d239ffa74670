using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A character the player can talk to; typed words pick one of its choices.
/// </summary>
public class Talker : MonoBehaviour {
    [System.Serializable]
    public class DialogChoice {
        public string[] words;
        [TextArea(3, 3)]
        public string response;
        public UnityEvent callback;
    }

    public DialogChoice[] choices;

    /// <summary>
    /// The first choice with a word that the typed text holds, case ignored; null if none.
    /// </summary>
    public DialogChoice GetChoice(string typed) {
        string lowered = typed.ToLowerInvariant();
        foreach (var choice in choices) {
            foreach (var word in choice.words) {
                if (lowered.Contains(word.ToLowerInvariant())) {
                    return choice;
                }
            }
        }
        return null;
    }
}
