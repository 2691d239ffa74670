/*
 * World-object tests. Each one places a component with Thing, on a new child whose box collider
 * can be made a trigger, or makes gravity-free sphere bodies with Body. It then moves or clicks
 * the player and checks inventory, health and destruction. Health reads heart 0, which tracks the
 * player's health total: 12 at the start, as 11 after one point of damage shows. Ids lists the
 * stored item ids in order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ThingTests : GameTest {
    int Health => player.heartAnimators[0].GetInteger("Health");

    static T Thing<T>(Vector3 at, bool trigger = false) where T : Component {
        var go = GameScenes.Child(typeof(T).Name, null, at);
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        return go.AddComponent<T>();
    }

    static Rigidbody Body(Vector3 at) {
        var go = GameScenes.Child("Body", null, at);
        go.AddComponent<SphereCollider>();
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        return body;
    }

    string[] Ids() => player.GetItems().Select(i => i.id).ToArray();

    [Fact]
    public void GiveItemInteractableGivesItsItemAndRemovesTheGiverWhenAsked() {
        var giver = Thing<GiveItemInteractable>(new Vector3(0, 1, 4));
        // The giver's action, built with true as its second argument, leaves the giver destroyed
        // after it gives a rotworm. The keeper, set through SetItem with false, stays. The
        // one-frame Run lets the destroy take effect.
        giver.actions = new[] { new GiveItemAction(null, true) { itemTemplate = "rotworm" } };
        var keeper = Thing<GiveItemInteractable>(new Vector3(2, 1, 4));
        keeper.SetItem(Make("dandelion"), false);
        Click(giver.transform.position);
        player.ClickInteractable(keeper, keeper.transform.position);
        Run(Frame);
        Assert.True(giver == null && keeper != null);
        Assert.Equal(new[] { "rotworm", "dandelion" }, Ids());
        Assert.True(PlayerPlayed("rotworm pickup") && PlayerPlayed("dandelion pickup"));
    }

    [Fact]
    public void TaggedActionBeatsUntaggedAndItsEffectsApply() {
        var giver = Thing<GiveItemInteractable>(new Vector3(0, 1.5f, 4));
        // Holding food selects the tagged eat action over the untagged one. The apple is used up,
        // 2 damage is dealt, "yum" shows, and the crunch clip plays instead of a pickup sound.
        var eat = new GiveItemAction(null, false) { useItemTag = "food", itemTemplate = "rotworm", hurtPlayer = 2, consumeItem = true, sound = new AudioClip("crunch"), message = "yum" };
        giver.actions = new[] { new GiveItemAction(null, false) { itemTemplate = "dandelion", itemDurabilityDamage = 1 }, eat };
        hand.SetItem(Make("apple"));
        player.ClickInteractable(giver, giver.transform.position);
        Run(0.3f);
        Assert.Null(hand.GetItem());
        Assert.Equal("yum", player.notificationText.text);
        Assert.True(PlayerPlayed("crunch") && !PlayerPlayed("rotworm pickup"));
        var cudgel = Make("cudgel");
        cudgel.durability = 3;
        hand.SetItem(cudgel);
        player.ClickInteractable(giver, giver.transform.position); // untagged, wears 1
        Click(giver.transform.position); // the throw costs 1, its hit wears nothing
        Run(0.3f);
        // The cudgel goes from 3 to 1: one point for the untagged action's wear and one for the
        // throw.
        Assert.Equal(1, cudgel.durability);
        hand.SetItem(null);
        player.ClickInteractable(giver, giver.transform.position);
        giver.actions = new[] { eat };
        player.ClickInteractable(giver, giver.transform.position);
        // With nothing held, the eat-only giver deals no damage, so health reflects the single
        // eat: 12 − 2 = 10.
        Assert.Equal(10, Health);
        Assert.Equal(new[] { 1, 3 }, player.GetItems().Select(i => i.durability));
    }

    [Fact]
    public void DroppedItemSpinsAndAClickNotAThrowPicksItUp() {
        var apple = Find<DroppedItem>("Apple");
        var model = apple.transform.GetChild(0);
        var turn = model.rotation;
        var worm = Object.Instantiate((GameObject)Resources.Load("Dropped Item"), new Vector3(0, 1, 3), Quaternion.identity).GetComponent<DroppedItem>();
        worm.item = Make("rotworm");
        hand.SetItem(Make("dandelion"));
        // Clicking the rotworm with a dandelion held throws the dandelion rather than picking the
        // worm up. The worm takes its item's id as its name. The following empty-handed click on
        // the apple picks it up.
        Click(new Vector3(0, 1.6f, 3));
        Run(0.5f);
        Assert.Equal("apple", apple.GetItem().id);
        Assert.False(model.rotation.Equals(turn));
        Assert.True(worm != null && worm.name == "rotworm");
        Click(apple.transform.position);
        Run(Frame);
        Assert.True(apple == null && PlayerPlayed("apple pickup"));
        Assert.Equal(new[] { "apple" }, Ids());
    }

    [Fact]
    public void GiveItemHelperGivesItsTemplateOrItsItem() {
        var helper = new GameObject("Helper").AddComponent<GiveItemHelper>();
        helper.itemTemplate = "rotworm";
        helper.GiveItem();
        // An empty template falls back to item. Giving the same dandelion twice stacks into one
        // entry with twice its durability.
        helper.itemTemplate = "";
        helper.item = Make("dandelion");
        helper.GiveItem();
        helper.GiveItem();
        Assert.Equal(new[] { "rotworm", "dandelion" }, Ids());
        Assert.Equal(2 * helper.item.durability, player.GetItems()[1].durability);
    }

    [Theory, InlineData(0), InlineData(1), InlineData(2), InlineData(3), InlineData(4)]
    public void FinaleMonkTeleportsOnlyTheReadyPlayer(int spoil) {
        var monk = Thing<FinaleMonk>(new Vector3(0, 1, 4));
        monk.response = "Not yet.";
        monk.teleportPoint = GameScenes.Child("Top", null, new Vector3(20, 1, 20)).transform;
        // Only the starting kit with an empty inventory counts as ready. Spoils 1–3 swap the
        // glove, hat or weapon, spoil 4 stores an apple, and each of these stops the teleport.
        if (spoil == 1) player.SetGlove(Make("head"));
        if (spoil == 2) player.SetHat(Make("hand"));
        if (spoil == 3) player.SetWeapon(Make("apple"));
        if (spoil == 4) hand.GiveItem(Make("apple"));
        Click(monk.transform.position);
        Run(1);
        Assert.Equal(spoil == 0, player.transform.position == monk.teleportPoint.position);
    }

    [Fact]
    public void DamageFieldHurtsOnEntryThenEachSecondUntilExit() {
        // Vector3.up is where the player stands, so it starts inside the field. It loses one point
        // on entry (11), another a second later (10), and none once the field is moved away.
        var field = Thing<DamageField>(Vector3.up, true);
        field.damagePerSecond = 1;
        field.enterMessage = "ouch";
        Run(0.5f);
        Assert.Equal(11, Health);
        Assert.Equal("ouch", player.notificationText.text);
        Run(0.6f);
        Assert.Equal(10, Health);
        field.transform.position = new Vector3(20, 1, 0);
        Run(2);
        Assert.Equal(10, Health);
    }

    [Fact]
    public void HoldingItemTriggerFiresWhenThePlayerEntersWithTheTag() {
        var trigger = Thing<HoldingItemTrigger>(new Vector3(20, 1, 0), true);
        trigger.itemTag = "food";
        int fired = 0;
        trigger.enterEvent.AddListener(() => fired++);
        // Entering without food fires nothing. After stepping out and storing an apple, without
        // holding it, re-entering fires once.
        player.transform.position = trigger.transform.position;
        Run(Frame);
        player.transform.position = Vector3.up;
        Run(Frame);
        hand.GiveItem(Make("apple"));
        player.transform.position = trigger.transform.position;
        Run(Frame);
        Assert.Equal(1, fired);
    }

    [Fact]
    public void BoppieRemoverRemovesEnteringBodiesButNotThePlayer() {
        var at = new Vector3(20, 1, 0);
        var remover = Thing<BoppieRemover>(at, true);
        remover.requireTag = "boppie";
        // With requireTag set, only the tagged body is removed. With an empty tag, any entering
        // body is removed, but the player survives.
        var tagged = Body(at);
        tagged.gameObject.AddComponent<Tags>().tags = new[] { "boppie" };
        var plain = Body(at);
        Run(Frame);
        Assert.True(tagged == null && plain != null);
        remover.requireTag = "";
        var any = Body(at);
        player.transform.position = at;
        Run(Frame);
        Assert.True(any == null && player != null);
    }

    [Fact]
    public void FleeIfGoneCallsBackOnceWhenAllCheckersAreGone() {
        var a = new GameObject("A");
        var b = new GameObject("B");
        var flee = new GameObject("Flee").AddComponent<FleeIfGone>();
        flee.checkers = new[] { a, b };
        int fled = 0;
        flee.callback.AddListener(() => fled++);
        // Run(0.1f) is about three frames, and the callback waits until both checkers are
        // destroyed.
        Object.Destroy(a);
        Run(0.1f);
        Assert.Equal(0, fled);
        Object.Destroy(b);
        Run(0.1f);
        Assert.Equal(1, fled);
    }

    [Fact]
    public void AnimatorEventBridgeCallsItsEvents() {
        var bridge = new GameObject("Bridge").AddComponent<AnimatorEventBridge>();
        var log = "";
        bridge.event1.AddListener(() => log += 1);
        bridge.event2.AddListener(() => log += 2);
        bridge.event3.AddListener(() => log += 3);
        // Each call runs only its own event, in the order called.
        bridge.CallEvent2();
        bridge.CallEvent3();
        bridge.CallEvent1();
        Assert.Equal("231", log);
    }
}
