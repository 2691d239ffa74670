/*
 * Each scripted step sets input through EngineHost or calls game objects directly, then Run
 * advances fixed-length frames and Show prints a line only when the summarised UI state differs
 * from the last one printed, which it keeps in the shown field.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: loads the two scenes, runs the frame loop on a short scripted input (a walk, a
/// hover, a click, a throw) and prints what the game shows as it changes.
/// </summary>
public static class Program {
    /// <summary>
    /// 30 frames a second, so Run(0.2f) steps about 6 frames; float accumulation can add one.
    /// </summary>
    const float Frame = 1f / 30f;
    static string shown = "";

    public static void Main() {
        GameScenes.Play();
        // (-1, -1) lies outside ScreenArea, so Screen.IsMouseOver is false and no hover ray is
        // cast.
        EngineHost.SetMousePosition(new Vector2(-1, -1));
        Run(0.2f);

        Console.WriteLine("> walk forward");
        EngineHost.SetAxis("Vertical", 1);
        Run(0.25f);
        EngineHost.SetAxis("Vertical", 0);

        Console.WriteLine("> hover over the signpost, then click it");
        EngineHost.SetMousePosition(GameScenes.MouseOn(GameScenes.Find("Signpost").transform.position));
        Run(1);
        // The press stays in Input.pressed only until the end of the next Step, so the game sees
        // it for one frame.
        EngineHost.PressMouseButton(0);
        Run(2);

        Console.WriteLine("> type \"what gnasher?\" to the signpost");
        Interacter.instance.SetDialogActive(true);
        Interacter.instance.dialogUI.inputField.text = "what gnasher?";
        Interacter.instance.dialogUI.Say();
        Run(2);
        Interacter.instance.SetDialogActive(false);

        Console.WriteLine("> click the apple, take it from its slot into the hand");
        EngineHost.SetMousePosition(GameScenes.MouseOn(GameScenes.Find("Apple").transform.position));
        Run(0.2f);
        EngineHost.PressMouseButton(0);
        Run(0.2f);
        Interacter.instance.itemButtons[0].Click();
        Run(0.2f);

        Console.WriteLine("> throw it at the gnasher");
        // Aims one unit above the gnasher's origin.
        EngineHost.SetMousePosition(GameScenes.MouseOn(GameScenes.Find("Gnasher").transform.position + Vector3.up));
        EngineHost.PressMouseButton(0);
        for (int i = 0; i < 6; i++) {
            Run(1);
        }
    }

    static void Run(float seconds) {
        // The loop steps frames until the accumulated t reaches seconds, so Run(1) is about 30
        // frames.
        for (float t = 0; t < seconds; t += Frame) {
            EngineHost.Step(Frame);
        }
        Show();
    }

    // Prints the hover text, the notification, the dialog and the hearts when any has changed.
    static void Show() {
        var interacter = Interacter.instance;
        var dialog = interacter.dialogUI;
        // Each heart's "Health" integer is clamped to 0..2 and used to index "_.#", so an unset
        // value of 0 gives '_', 1 gives '.', and 5 clamps to 2 and gives '#'.
        string now = string.Format("hover: {0,-12} | notification: {1,-24} | dialog: {2}: {3} | hearts: {4}",
            interacter.hand.hoverTextAnimator.GetBool("Visible") ? interacter.hand.hoverText.text : "",
            interacter.notificationAnimator.GetBool("Visible") ? interacter.notificationText.text.Replace("\n", " ") : "",
            dialog.responseNameText.text, dialog.animator.GetBool("Visible") ? dialog.responseText.text : "",
            string.Concat(interacter.heartAnimators.Select(h => "_.#"[Mathf.Clamp(h.GetInteger("Health"), 0, 2)])));
        if (now != shown) {
            Console.WriteLine(string.Format("{0,5:0.00}s {1}", Time.time, now));
            shown = now;
        }
    }
}
