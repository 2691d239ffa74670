/*
 * Player behaviour tests. Each fact drives the engine host with mouse positions, input axes and
 * frame steps, then checks animator parameters, UI text, played clips and the transforms of the
 * player, hand, hearts and dialog UI. Probe records the context it performs with and can hand back
 * an item. Place gives new objects a sized box collider so that clicks and throws can hit them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerTests : GameTest {
    [Fact]
    public void StartEquipsThePlayerAndPlacesItAtTheEntryPoint() {
        Assert.Equal("hand", player.GetGlove().id);
        Assert.Equal("head", player.GetHat().id);
        Assert.Equal("cudgel", player.GetWeapon().id);
        Assert.Equal("cudgel", player.weaponParent.GetChild(0).name);
        Assert.False(Cursor.visible);
        Assert.True(player.transform.position == GameScenes.Find("Entry").transform.position);
    }

    /// <summary>
    /// A clickable target that keeps the last context it received and, when give is set, puts that
    /// item in the hand during Perform.
    /// </summary>
    class Probe : Interactable {
        internal InteractionContext got;
        internal Item give;
        public override void Perform(InteractionContext context) {
            got = context;
            if (give != null) Hand.instance.SetItem(give);
        }
    }

    static T Place<T>(Vector3 at, Vector3 size) where T : Component {
        var go = GameScenes.Child(typeof(T).Name, null, at);
        go.AddComponent<BoxCollider>().size = size;
        return go.AddComponent<T>();
    }

    static void Steps(int n) {
        for (int i = 0; i < n; i++) EngineHost.Step(Frame);
    }

    static Item Make(string id, int durability) {
        var item = Make(id);
        item.durability = durability;
        return item;
    }

    [Fact]
    public void HoverTypesTheNameWithOneSoundAndClearsOffIt() {
        // This point hits the signpost. One frame in, typing has only begun, so fewer than the
        // eight letters of "signpost" are showing.
        Aim(new Vector3(0, 1, 7.5f));
        EngineHost.Step(Frame);
        Assert.True(hand.hoverText.text.Length < 8);
        Run(1);
        Assert.Equal("signpost", hand.hoverText.text);
        Assert.True(hand.hoverTextAnimator.GetBool("Visible"));
        Assert.Single(EngineHost.Played(player.hoverAudioSource));
        EngineHost.SetMousePosition(new Vector2(-1, -1));
        EngineHost.Step(Frame);
        Assert.Equal("", hand.GetHoverText());
        Assert.False(hand.hoverTextAnimator.GetBool("Visible"));
    }

    [Fact]
    public void ClickPerformsTheInteractableAndShowsTheUsedAndNewItem() {
        var probe = Place<Probe>(new Vector3(0, 1.6f, 4), Vector3.one);
        // The probe's unit box is centred at z = 4, so its near face is at z = 3.5. The context
        // carries that exact clicked point, and no held item because the hand is empty.
        Click(new Vector3(0, 1.6f, 3.5f));
        Assert.Same(player, probe.got.interacter);
        Assert.Null(probe.got.heldItem);
        Assert.True(probe.got.position == new Vector3(0, 1.6f, 3.5f));
        Assert.True(player.handAnimator.GetBool("Click"));
        Assert.True(PlayerPlayed("click"));
        // With an apple held, a direct ClickInteractable call makes the probe give a cudgel. The
        // used apple then shows in the weapon container and the received cudgel in the new-item
        // container.
        hand.SetItem(Make("apple"));
        probe.give = Make("cudgel");
        player.ClickInteractable(probe, Vector3.zero);
        Assert.Equal("apple", player.weaponContainer.transform.GetChild(0).name);
        Assert.Equal("cudgel", player.newItemContainer.transform.GetChild(0).name);
        Assert.True(player.uiAnimator.GetBool("GetItem"));
    }

    [Fact]
    public void InventorySwapsStoresAndCountsItems() {
        var slots = player.itemButtons;
        hand.GiveItem(Make("apple"));
        hand.SetItem(Make("cudgel"));
        // GiveItem stored the apple in slot 0. Clicking the slot swaps it with the held cudgel, so
        // the later store goes to the next free slot, slot 1.
        slots[0].Click();
        Assert.Equal("apple", hand.GetItem().id);
        Assert.Equal("cudgel", slots[0].GetItem().id);
        hand.StoreHeldItem();
        Assert.Null(hand.GetItem());
        Assert.Equal("apple", slots[1].GetItem().id);
        Assert.Equal(2, player.GetItems().Length);
        Assert.True(player.HasItemWithTag("food"));
        Assert.True(player.IsWearingTag("head"));
        var held = Make("apple", 3);
        hand.SetItem(held);
        // The counter updates on the next frame: it shows "3" at durability 3 and is hidden again
        // once durability is 1.
        EngineHost.Step(Frame);
        Assert.Equal(1, hand.durabilityGroup.alpha);
        Assert.Equal("3", hand.durabilityText.text);
        held.durability = 1;
        EngineHost.Step(Frame);
        Assert.Equal(0, hand.durabilityGroup.alpha);
    }

    [Fact]
    public void StoringStacksSameIdsAndDropsWhenThereIsNoRoom() {
        var slots = player.itemButtons;
        // The asserted totals count a durability of 0 as one unit: apples 2 + 1 + 1 stack to 4,
        // and a rotworm made at 0 is stored as 1.
        hand.GiveItem(Make("apple", 2));
        hand.GiveItem(Make("apple", 1));
        hand.GiveItem(Make("apple", 0));
        Assert.Equal(4, slots[0].GetItem().durability);
        hand.GiveItem(Make("rotworm", 0));
        Assert.Equal(1, slots[1].GetItem().durability);
        // With the slots filled by four different items, the cudgel finds no room. Run lets the
        // notice finish typing before its text is compared.
        hand.GiveItem(Make("dandelion"));
        hand.GiveItem(Make("catty_wampus"));
        hand.GiveItem(Make("cudgel"));
        Run(1);
        Assert.Equal("no room for\ncudgel,\ndropping :/", player.notificationText.text);
        var dropped = Object.FindObjectsOfType<DroppedItem>().Single(d => d.GetItem().id == "cudgel");
        Assert.True(dropped.transform.position == player.transform.position + new Vector3(0, 0.1f, 0));
        Assert.True(PlayerPlayed("cudgel drop"));
    }

    [Fact]
    public void ThrownItemFliesHitsAndIsPickedUpAgain() {
        // An 8 × 4 × 1 box centred at z = 6 has its face at z = 5.5, so both throws below hit it.
        var probe = Place<Probe>(new Vector3(0, 1, 6), new Vector3(8, 4, 1));
        var apple = Make("apple", 2);
        hand.SetItem(apple);
        // Clicking with an apple of durability 2 throws one. The hand and the thrown thing each
        // keep durability 1, and the probe receives the thrown thing as chuckedThing.
        Click(new Vector3(0, 1.6f, 5.5f));
        Assert.Equal(1, apple.durability);
        Run(1);
        var first = Object.FindObjectsOfType<ChuckedThing>().Single();
        Assert.Equal(1, first.GetItem().durability);
        Assert.Same(first, probe.got.chuckedThing);
        Assert.True(Played(first.GetComponent<AudioSource>(), "apple drop"));
        Click(new Vector3(2, 1.6f, 5.5f));
        Assert.Null(hand.GetItem());
        Run(1);
        var second = Object.FindObjectsOfType<ChuckedThing>().Single(c => c != first);
        Assert.InRange(first.transform.position.x, -0.1f, 0.1f);
        Assert.True(second.transform.position.x > 1);
        // Clicking a landed thing picks it up into slot 0. The check first == null relies on
        // Unity's equality for destroyed objects.
        Click(first.transform.position);
        Assert.Equal("apple", player.itemButtons[0].GetItem().id);
        Assert.True(first == null);
    }

    [Fact]
    public void HealthIsClampedWarnsAndDeathReturnsToTheCheckpoint() {
        var hearts = player.heartAnimators;
        // Heal(100) clamps at the maximum, so heart 5 reads 2 as it does at full health. Hurt(10)
        // then turns the low-health warning on, and Hurt(5) takes heart 0 to 0.
        player.Hurt(3);
        player.Heal(100);
        Assert.Equal(2, hearts[5].GetInteger("Health"));
        player.Hurt(10);
        Assert.True(player.warningAudioSource.gameObject.activeSelf);
        player.Hurt(5);
        Assert.Equal(0, hearts[0].GetInteger("Health"));
        player.transform.position = new Vector3(5, 1, 5);
        // Three seconds after dying, the player is back at Entry with full hearts and no warning,
        // even though it was moved to (5, 1, 5) first.
        Run(3);
        Assert.True(player.transform.position == GameScenes.Find("Entry").transform.position);
        Assert.All(hearts, h => Assert.Equal(2, h.GetInteger("Health")));
        Assert.False(player.warningAudioSource.gameObject.activeSelf);
        player.Hurt(1);
        Assert.Equal(1, hearts[5].GetInteger("Health"));
    }

    int[] Triggered(string trigger) {
        return Enumerable.Range(0, 6).Where(i => player.heartAnimators[i].GetBool(trigger)).ToArray();
    }

    [Fact]
    public void HeartsGetTheirValuesAndHitOrHealTriggers() {
        player.Hurt(7);
        Assert.Equal(new[] { 5, 3, 1, -1, -3, -5 }, player.heartAnimators.Select(h => h.GetInteger("Health")));
        // Taking each reading as a value from 0 to 2, Hit lands where that value drops from full.
        // Hearts 2–5 now read 1, 0, 0, 0, while hearts 0 and 1 stay full.
        Assert.Equal(new[] { 2, 3, 4, 5 }, Triggered("Hit"));
        // Triggers are reset so the next set is checked on its own. Hurt(2) drops hearts 1 and 2
        // from 2 and 1 to 1 and 0, and Heal(2) raises those same two back.
        foreach (var heart in player.heartAnimators) heart.ResetTrigger("Hit");
        player.Hurt(2);
        Assert.Equal(new[] { 1, 2 }, Triggered("Hit"));
        player.Heal(2);
        Assert.Equal(new[] { 1, 2 }, Triggered("Heal"));
        Assert.True(PlayerPlayed("hurt") && PlayerPlayed("heal"));
    }

    [Fact]
    public void ChangeZoneSwapsScenesBehindAFadeAndTeleportMoves() {
        // The cave's only object is a ZoneEntryPoint named "gate" at (20, 1, 0). The second
        // ChangeZone call arrives while the first is still under way, and the asserts show that
        // the first one completes.
        EngineHost.RegisterScene("cave", () => GameScenes.Child("Gate", null, new Vector3(20, 1, 0)).AddComponent<ZoneEntryPoint>().name = "gate");
        player.ChangeZone("cave", "gate");
        player.ChangeZone(GameScenes.Zone, "");
        // The fade is near half at 0.5 s, the scenes have swapped and the player stands at the
        // gate by 1.2 s, and the fade has cleared by 2.7 s.
        Run(0.5f);
        Assert.InRange(player.fadeOutGroup.alpha, 0.3f, 0.7f);
        Run(0.7f);
        Assert.False(SceneManager.GetSceneByName(GameScenes.Zone).isLoaded);
        Assert.True(SceneManager.GetSceneByName("cave").isLoaded);
        Assert.True(player.transform.position == new Vector3(20, 1, 0));
        Run(1.5f);
        Assert.Equal(0, player.fadeOutGroup.alpha, 2);
        Assert.False(player.isZoning);
        var spot = GameScenes.Child("Spot", null, new Vector3(25, 1, 3)).transform;
        // Teleporting fades the same way: at 0.2 s the screen is mostly dark and the player has
        // not moved, and by 0.8 s it stands on the spot with the fade cleared.
        player.TeleportTo(spot);
        Run(0.2f);
        Assert.True(player.fadeOutGroup.alpha > 0.5f);
        Assert.True(player.transform.position == new Vector3(20, 1, 0));
        Run(0.6f);
        Assert.True(player.transform.position == spot.position);
        Assert.Equal(0, player.fadeOutGroup.alpha, 2);
    }

    [Fact]
    public void FailMessageSoundsByLengthTypesAndHidesUnlessReplaced() {
        var animator = player.notificationAnimator;
        // An empty message plays nothing and leaves the notification hidden.
        player.ShowFailMessage("");
        Assert.Empty(EngineHost.Played(player.GetComponent<AudioSource>()));
        Assert.False(animator.GetBool("Visible"));
        // The clip is chosen by message length, giving "fail 2" for 12 characters. Letters then
        // type in one per frame, so the first frame shows only "t".
        player.ShowFailMessage("twelve chars");
        Assert.True(PlayerPlayed("fail 2"));
        Assert.True(animator.GetBool("Visible"));
        EngineHost.Step(Frame);
        Assert.Equal("t", player.notificationText.text);
        Run(1);
        Assert.Equal("twelve chars", player.notificationText.text);
        // Each new message restarts the hide timer. "ow", sent 0.1 s after a 100-character
        // message, replaces it, stays up for 2.5 s and is hidden within another second.
        player.ShowFailMessage("newer");
        Run(2.5f);
        Assert.True(animator.GetBool("Visible"));
        player.ShowFailMessage(new string('x', 100));
        Run(0.1f);
        player.ShowFailMessage("ow");
        Run(2.5f);
        Assert.Equal("ow", player.notificationText.text);
        Assert.True(animator.GetBool("Visible"));
        Run(1);
        Assert.False(animator.GetBool("Visible"));
    }

    [Fact]
    public void TalkingPicksTheTalkerInViewAndAnswersTypedWords() {
        var dialog = player.dialogUI;
        var signpost = Find<Talker>("Signpost");
        // A second Talker behind the player at z = −5 is out of view, so the signpost is the one
        // picked.
        var behind = GameScenes.Child("Behind", null, new Vector3(0, 1, -5));
        behind.AddComponent<BoxCollider>();
        behind.AddComponent<Talker>();
        int calls = 0;
        signpost.choices[0].callback.AddListener(() => calls++);
        player.SetDialogActive(true);
        // Vertical input while the dialog is active fades the dialog in fully but leaves the
        // player at (0, 1, 0).
        EngineHost.SetAxis("Vertical", 1);
        Run(0.3f);
        Assert.Same(signpost, dialog.currentTalker);
        Assert.Equal(1, dialog.canvasGroup.alpha);
        Assert.True(player.transform.position == new Vector3(0, 1, 0));
        // Words that match no choice get no response and the dialog hides. The question matching
        // choice 0 types its answer and fires that choice's callback once.
        dialog.inputField.text = "hello";
        dialog.Say();
        Run(1);
        Assert.Equal("", dialog.responseText.text);
        Assert.False(dialog.animator.GetBool("Visible"));
        dialog.inputField.text = "What GNASHER?";
        dialog.Say();
        Run(2);
        Assert.Equal("It bites, but [<color=#47F>apples</color>] hurt it.", dialog.responseText.text);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void DialogTweenColoursBracketWordsAndPausesAfterPunctuation() {
        // frames[0] is read before any step. The bracket and an empty colour span appear at once,
        // and the span is closed so the rich text stays balanced while letters are typed.
        DialogUI.ShowDialog("", "[ab] c, d. e");
        var frames = new List<string> { player.dialogUI.responseText.text };
        for (int i = 0; i < 40; i++) {
            EngineHost.Step(Frame);
            frames.Add(player.dialogUI.responseText.text);
        }
        const string word = "[<color=#47F>ab</color>]";
        Assert.Equal("[<color=#47F></color>", frames[0]);
        Assert.Equal("[<color=#47F>a</color>", frames[1]);
        Assert.Equal(word + " c, d. e", frames[^1]);
        // At 30 frames a second: a letter shows one frame, ',' waits 4 and '.' 12.
        Assert.Equal(1, frames.Count(f => f == word + " c"));
        Assert.Equal(4, frames.Count(f => f == word + " c,"));
        Assert.Equal(12, frames.Count(f => f == word + " c, d."));
    }

    [Fact]
    public void ShowDialogNamesJinglesTypesAndStopsTheOlderTween() {
        var dialog = player.dialogUI;
        // The helper's quest dialog, shown one frame after Bob's, takes over with its name, the
        // quest jingle and gold. Its text is the one left showing after 3 s, so the older tween
        // has stopped.
        var helper = GameScenes.Child("Helper", null).AddComponent<DialogHelper>();
        helper.talkerName = "Monk";
        helper.response = "Bring me the cudgel.";
        helper.isQuest = true;
        DialogUI.ShowDialog("Bob", "A long, long, long hello to you all.");
        Assert.True(PlayerPlayed("hello jingle"));
        Assert.False(dialog.animator.GetBool("ShowingGold"));
        EngineHost.Step(Frame);
        helper.ShowDialog();
        Assert.Equal("Monk", dialog.responseNameText.text);
        Assert.True(PlayerPlayed("quest jingle"));
        Assert.True(dialog.animator.GetBool("ShowingGold") && dialog.animator.GetBool("Visible") && dialog.headAnimator.GetBool("Talk"));
        Run(3);
        Assert.Equal(helper.response, dialog.responseText.text);
    }

    [Fact]
    public void DialogStartsFromTheSignpostQuickShowAndTheMonk() {
        var dialog = player.dialogUI;
        int calls = 0;
        Find<DialogInteractable>("Signpost").actions[0].unityEvent.AddListener(() => calls++);
        // Clicking the signpost opens its dialog under the name "Signpost" and fires its first
        // action's event once.
        Click(new Vector3(0, 1, 7.5f));
        Assert.Equal("Signpost", dialog.responseNameText.text);
        Assert.Equal(1, calls);
        var helper = GameScenes.Child("Helper", null).AddComponent<DialogHelper>();
        helper.talkerName = "Imp";
        helper.QuickShowDialog("Quick!");
        Run(1);
        Assert.Equal("Imp", dialog.responseNameText.text);
        Assert.Equal("Quick!", dialog.responseText.text);
        var monk = Place<FinaleMonk>(new Vector3(0, 1.6f, 4), Vector3.one);
        monk.response = "Empty your pockets.";
        hand.GiveItem(Make("apple"));
        Click(new Vector3(0, 1.6f, 3.5f));
        Run(1);
        Assert.Equal("", dialog.responseNameText.text);
        Assert.Equal(monk.response, dialog.responseText.text);
    }

    float Pitch() {
        return (float)System.Math.Asin(player.headTransform.forward.y) * Mathf.Rad2Deg;
    }

    [Fact]
    public void MouseLookTurnsAndPitchesAndTheDrifterWalks() {
        EngineHost.SetAxis("Mouse Y", 10);
        EngineHost.Step(Frame);
        // This frame's 3 degrees averaged with the previous frame's 0.
        Assert.Equal(1.5f, Pitch(), 2);
        EngineHost.SetAxis("Mouse Y", 1000);
        // The input is clamped at 85 degrees, and with invertY set the same input drives the pitch
        // to −85.
        Steps(30);
        Assert.Equal(85, Pitch(), 2);
        player.headTransform.GetComponent<MouseLook>().invertY = true;
        Steps(30);
        Assert.Equal(-85, Pitch(), 2);
        EngineHost.SetAxis("Mouse Y", 0);
        // Horizontal 9 for 30 frames turns the body to 90 degrees. A second of Vertical 1 then
        // walks the player 6 units along +x from x = 0.
        EngineHost.SetAxis("Horizontal", 9);
        Steps(30);
        Assert.Equal(90, player.transform.eulerAngles.y, 1);
        EngineHost.SetAxis("Horizontal", 0);
        EngineHost.SetAxis("Vertical", 1);
        Steps(30);
        Assert.Equal(6, player.transform.position.x, 2);
    }
}
