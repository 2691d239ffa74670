// Stand-in for Unity's events and UI (UnityEngine.Events, UnityEngine.UI): listeners called in order, text fields kept.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke() {
            foreach (var call in calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
    }

    public class InputField : Behaviour {
        public string text = "";

        public void ActivateInputField() { }
        public void Select() { }
    }
}
