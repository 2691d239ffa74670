/*
 * Drives the dialog panel: the typed line picks a reply from the current Talker, and that reply,
 * or text passed to the static ShowDialog, is typed out by the DialogTween coroutine, one tween at
 * a time. ShowDialog goes through the instance that Start sets.
 */
using System;
using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
using UnityEngine.UI;

public class DialogUI : MonoBehaviour {
	public static DialogUI instance;

	public CanvasGroup canvasGroup;
	public InputField inputField;
	public Collider talkCollider;

	public CanvasGroup responseGroup;
	public Text responseText;
	public Text responseNameText;

	public Animator animator;
	public Animator headAnimator;

	public AudioClip questJingle;
	public AudioClip helloJingle;

	[HideInInspector]
	public Talker currentTalker;

	Talker.DialogChoice currentDialogChoice;

	bool activated;

	public void Start() {
		SetVisible(false);
		instance = this;
	}

	public void SetActive(bool active) {
		// The fade runs only when the state changes, but the input field is refocused either way.
		if (active != activated) {
			StartCoroutine(Utils.FadeCanvasGroup(canvasGroup, 0.2f, active));
		}
		if (active) {
			inputField.text = string.Empty;
		}
		inputField.ActivateInputField();
		inputField.Select();
		activated = active;
	}

	public void Say() {
		if (currentTalker != null) {
			// A null choice means no match and leaves the panel as it was; on a match the reply
			// starts before the callback runs.
			var choice = currentTalker.GetChoice(inputField.text);
			if (choice != null) {
				SetVisible(true);
				if (currentCoro != null) {
					StopCoroutine(currentCoro);
				}
				currentCoro = DialogTween(choice.response);
				StartCoroutine(currentCoro);
				choice.callback.Invoke();
			}
		}
	}

	public void SetVisible(bool visible) {
		animator.SetBool("Visible", visible);
	}

	public static void ShowDialog(string name, string dialog, bool isQuest = false) {
		instance.headAnimator.SetTrigger("Talk");
		instance.SetVisible(true);
		instance.animator.SetBool("ShowingGold", isQuest);
		instance.responseNameText.text = name;

		if (isQuest) {
			Interacter.PlaySound(instance.questJingle);
		} else {
			Interacter.PlaySound(instance.helloJingle);
		}
		if (instance.currentCoro != null) {
			instance.StopCoroutine(instance.currentCoro);
		}
		instance.currentCoro = instance.DialogTween(dialog);
		instance.StartCoroutine(instance.currentCoro);
	}

	string currentMessage;
	IEnumerator currentCoro;

	IEnumerator DialogTween(string message) {
		currentMessage = message;

		// Turns the two-character sequence backslash-n into a real newline. Expects a non-empty
		// message, since the first step reads index 0.
		string filtered = message.Replace("\\n", "\n");

		float t = 0;
		int i = -1;
		string text = string.Empty;
		bool done = false;
		bool inCodeWord = false;
		while (!done) {
			// Shows one character every 1/40 second. A space sets t to 0, so the next character
			// appears on the next frame; sentence punctuation sets it to 15, a 0.375 s pause, and
			// a comma to 5, a 0.125 s pause.
			t -= Time.deltaTime * 40;
			if (t <= 0) {
				t = 1;
				i++;
				char nextChar = filtered[i];

				if (nextChar == ']') {
					inCodeWord = false;
					text += "</color>";
				}

				text += nextChar;

				if (nextChar == '[') {
					inCodeWord = true;
					text += "<color=#47F>";
				}

				// Text inside square brackets is coloured, and while inside, a closing tag is
				// appended so the partial rich text stays balanced; for example, "[ke" shows as
				// "[<color=#47F>ke</color>".
				responseText.text = text + (inCodeWord ? "</color>" : string.Empty);

				switch (nextChar) {
					case ' ':
						t = 0;
						break;
					case '.':
					case '!':
					case ':':
					case '?':
						t = 15;
						break;
					case ',':
						t = 5;
						break;
				}

				if (i >= filtered.Length - 1) {
					done = true;
				}
			}

			if (currentMessage != message) {
				/* A new message has been tweened! Leave this old one alone. */
				yield break;
			}

			yield return null;
		}
	}
}
