/*
 * Builds small creature scenes in code on top of the GameTest fixture, advances the engine with
 * Run or single EngineHost.Step(Frame) calls, and checks positions, animator parameters,
 * notifications, sounds, particles and dropped items. The helpers place bare objects (Obj),
 * sphere-collider objects carrying a component (Ball), items thrown from the player's chucked
 * prefab (Chuck), and one-health enemies with a box collider and loot table (Foe). Several tests
 * take one frame step after building enemies and before throwing anything at them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class CreatureTests : GameTest {
    static GameObject Obj(string name, Vector3 at, Transform parent = null) {
        return GameScenes.Child(name, parent, at);
    }

    /// <summary>
    /// The sphere is added before T, so T joins an object that already has its trigger or solid
    /// sphere, and the returned component shares that object.
    /// </summary>
    static T Ball<T>(Vector3 at, float radius, bool trigger = false) where T : Component {
        var s = Obj("Body", at).AddComponent<SphereCollider>();
        s.radius = radius;
        s.isTrigger = trigger;
        return s.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Each call spawns a fresh copy of player.chuckedPrefab with no rotation and a fresh item made
    /// from id. held goes straight to SetItem, and the bonk test passes true for its cudgel.
    /// </summary>
    ChuckedThing Chuck(string id, Vector3 at, bool held = false) {
        var c = Object.Instantiate(player.chuckedPrefab, at, Quaternion.identity).GetComponent<ChuckedThing>();
        c.SetItem(Make(id), held);
        return c;
    }

    /// <summary>
    /// The enemy has a default-size box collider, an Animator wired as enemyAnimator and health 1.
    /// Loot entries keep the order given, which the loot test relies on.
    /// </summary>
    static Enemy Foe(Vector3 at, params Enemy.Loot[] loot) {
        var go = Obj("Foe", at);
        go.AddComponent<BoxCollider>();
        var e = go.AddComponent<Enemy>();
        e.enemyAnimator = go.AddComponent<Animator>();
        e.health = 1;
        e.lootTable = loot;
        return e;
    }

    /// <summary>
    /// Each effect gets its own UnityEvent with one listener. The tests tell which effects ran by
    /// the distinct amounts the listeners add to a shared counter.
    /// </summary>
    static Enemy.SideEffect Effect(string tag, bool destroy, UnityAction act) {
        var e = new Enemy.SideEffect { tag = tag, destroyItem = destroy, result = new UnityEvent() };
        e.result.AddListener(act);
        return e;
    }

    /// <summary>
    /// Sorting makes the assertions independent of the order in which FindObjectsOfType returns
    /// drops. Equal ids both stay, as in the apple, apple case.
    /// </summary>
    static string[] DroppedIds() {
        return Object.FindObjectsOfType<DroppedItem>().Select(d => d.GetItem().id).OrderBy(s => s).ToArray();
    }

    [Fact]
    public void EnemyPursuesAttacksWandersAndDiesToSwings() {
        // Aiming at the Gnasher's spawn point for 3 seconds is expected to show its name as hover
        // text and move it, but by no more than about one unit, with 1.01 as the tolerance.
        var g = Find<Enemy>("Gnasher");
        var start = g.transform.position;
        Aim(start);
        Run(3);
        Assert.Equal("Gnasher", hand.GetHoverText());
        Assert.True(g.transform.position != start && (g.transform.position - start).magnitude <= 1.01f);
        // Two units back along -z puts the player in reach. After half a second the test expects
        // the approach notice and heart 5's Health parameter at 1.
        player.transform.position = g.transform.position - new Vector3(0, 0, 2);
        Run(0.5f);
        Assert.Equal("Gnasher approacheth!", player.notificationText.text);
        Assert.Equal(1, player.heartAnimators[5].GetInteger("Health"));
        player.transform.position = Vector3.zero;
        Run(0.5f);
        Assert.Equal("Gnasher ceases pursuit.", player.notificationText.text);
        Run(4);
        Assert.False(g.transform.position.Equals(start));
        Assert.True((g.transform.position - start).magnitude <= 1.01f);

        bool died = false;
        g.onDeath.AddListener(() => died = true);
        // The test expects 2 health per landed swing. The first click takes 4 to 2, a second click
        // plus a second of running leaves it at 2 with no ChuckedThing left, and the third click
        // kills it and drops two apples.
        g.health = 4;
        player.transform.position = g.transform.position - new Vector3(0, 0, 2);
        var head = g.transform.position + new Vector3(0, 0.8f, 0);
        Click(head);
        var swing = Object.FindObjectsOfType<ChuckedThing>().Single();
        // The swing spawned by the click is a held item tied by SpringJoint to the player's
        // Rigidbody, not a free throw.
        Assert.True(swing.GetItem().IsHeld() && swing.GetComponent<SpringJoint>().connectedBody == player.GetComponent<Rigidbody>());
        Run(0.2f);
        Assert.Equal(2, g.health);
        Assert.True(PlayerPlayed("cudgel attack"));
        Click(head);
        Run(1);
        Assert.Equal(2, g.health);
        Assert.Empty(Object.FindObjectsOfType<ChuckedThing>());
        Click(head);
        Run(0.2f);
        Assert.True(died && g.enemyAnimator.GetBool("Die"));
        Assert.Equal(new[] { "apple", "apple" }, DroppedIds());
        Run(2);
        // Two seconds after death the Gnasher's object is expected to be gone, which the test
        // checks by comparing it with null.
        Assert.True(g == null);
    }

    [Fact]
    public void EnemyLootIsFirstMatchingEntryAndTemplateBeatsItem() {
        // The apple matches the food tag, so the first foe skips the weapon entry and takes the
        // food one, whose dandelion template wins over its head item. The blank-tag entry after it
        // is never reached, while the second foe's blank tag still matches and drops its item.
        Foe(new Vector3(20, 1, -20),
            new Enemy.Loot { dropTag = "weapon", itemTemplate = "rotworm" },
            new Enemy.Loot { dropTag = "food", itemTemplate = "dandelion", item = Make("head") },
            new Enemy.Loot { dropTag = "", itemTemplate = "head" });
        Foe(new Vector3(25, 1, -20), new Enemy.Loot { dropTag = "", item = Make("catty_wampus") });
        EngineHost.Step(Frame);
        Chuck("apple", new Vector3(20, 1, -20));
        Chuck("apple", new Vector3(25, 1, -20));
        Run(0.1f);
        Assert.Equal(new[] { "apple", "catty_wampus", "dandelion" }, DroppedIds());
    }

    [Fact]
    public void EnemyFleeTagBeatsSideEffectsAndSideEffectsInvokeTheirResult() {
        // The effects add 1, 10 and 100. The expected 110 therefore means a's food effect was
        // skipped because its flee tag matched first, and both of b's effects ran.
        int calls = 0;
        var a = Foe(new Vector3(20, 1, -20));
        a.fleeTag = "food";
        a.sideEffects = new[] { Effect("food", false, () => calls += 1) };
        var b = Foe(new Vector3(25, 1, -20));
        b.sideEffects = new[] { Effect("rotworm", false, () => calls += 10), Effect("food", true, () => calls += 100) };
        EngineHost.Step(Frame);
        var fled = Chuck("apple", new Vector3(20, 1, -20));
        // b's unit box spans x 24.5 to 25.5, so the apple at 24.3 and the rotworm at 25.7 sit just
        // outside it on either side.
        var eaten = Chuck("apple", new Vector3(24.3f, 1, -20));
        var kept = Chuck("rotworm", new Vector3(25.7f, 1, -20));
        EngineHost.Step(Frame);
        Assert.True(a.enemyAnimator.GetBool("Flee"));
        Assert.Equal(110, calls);
        // Only the effect with destroyItem true removes its item, and the apple that made a flee
        // is also expected to be gone.
        Assert.True(fled == null && eaten == null && kept != null);
        // Side effects take no health, so b stays at 1.
        Assert.Equal(1, b.health);
        Run(2.1f);
        Assert.True(a == null);
    }

    [Fact]
    public void BogrumpTurnsToPlayerAndFleesToNearestVisiblePointAway() {
        var go = Obj("Bogrump", new Vector3(-8, 1, 0));
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<BoxCollider>();
        go.AddComponent<SphereCollider>().isTrigger = true;
        go.GetComponent<SphereCollider>().radius = 10;
        go.AddComponent<Animator>();
        var audio = go.AddComponent<AudioSource>();
        var bog = go.AddComponent<Bogrump>();
        bog.pointPrefab = EngineHost.Prefab("Point");
        bog.squealSound = new AudioClip("squeal");
        // The points at -10 and -14 lie on the far side from the player, whom the bogrump is
        // expected to face along +x. The point at -6 lies on the player's side.
        foreach (var p in new[] { new Vector3(-6, 1, 0), new Vector3(-10, 1, 0), new Vector3(-11, 1, -1.5f), new Vector3(-14, 1, 0) }) {
            Ball<BogrumpPoint>(p, 0.5f, true);
        }
        // The wall spans x -9.1 to -8.9 and z -0.2 to 0.2, so it blocks the straight line from -8
        // to the point at -10. The line to (-11, 1, -1.5) crosses x -9 at z -0.5, clear of the
        // wall, so that point, about 3.35 away, beats the hidden nearer one and the one 6 away.
        var wall = Obj("Wall", new Vector3(-9, 1, 0)).AddComponent<BoxCollider>();
        wall.size = new Vector3(0.2f, 2, 0.4f);
        Run(3.2f);
        Assert.True(go.transform.forward == Vector3.right);
        Chuck("catty_wampus", go.transform.position);
        Run(1.5f);
        Assert.True(go.transform.position == new Vector3(-11, 1, -1.5f));
        Assert.True(Played(audio, "squeal"));
        player.transform.rotation = Quaternion.LookRotation(Vector3.left);
        // With the player turned toward -x, a click after the flight is expected to leave the
        // bogrump where it stopped.
        Click(go.transform.position);
        Run(0.5f);
        Assert.True(go.transform.position == new Vector3(-11, 1, -1.5f));
    }

    [Fact]
    public void HoesaBirdsFlockKeepOffWanderAndFleeThePlayer() {
        // Every bird is a 7-radius trigger sphere with scareDistance 5. Only birds with positive
        // speed get a CharacterController, so the speed-0 birds serve as fixed neighbours.
        HoesaBird Bird(Vector3 at, float speed, float wander = 0) {
            var b = Ball<HoesaBird>(at, 7, true);
            if (speed > 0) b.gameObject.AddComponent<CharacterController>();
            b.speed = speed;
            b.scareDistance = 5;
            b.wanderRadius = wander;
            return b;
        }
        // The neighbour 6 units away is expected to draw the flocker toward +x, while the one just
        // 1 unit from shy pushes it toward -x. Half a unit of travel is the threshold in both
        // checks.
        var flocker = Bird(new Vector3(-20, 1, 30), 2);
        Bird(new Vector3(-14, 1, 30), 0);
        var shy = Bird(new Vector3(20, 1, 30), 2);
        Bird(new Vector3(21, 1, 30), 0);
        var wanderer = Bird(new Vector3(0, 1, -30), 2, 3);
        // Starting 3 units out in z, this bird is expected to gain more than half a unit further
        // along +z within half a second.
        var scared = Bird(new Vector3(0, 1, 3), 2);
        Run(0.5f);
        Assert.True(flocker.transform.position.x > -19.5f);
        Assert.True(shy.transform.position.x < 19.5f);
        Assert.False(wanderer.transform.position.Equals(new Vector3(0, 1, -30)));
        Assert.True(scared.transform.position.z > 3.5f);
    }

    [Fact]
    public void ChirpyBirdySettlesAboveTheGroundFlappingWhileMoving() {
        var perch = Obj("Perch", new Vector3(20, 3, 20));
        var chirpy = perch.AddComponent<ChirpyBirdy>();
        chirpy.bird = Obj("Bird", Vector3.zero, perch.transform).AddComponent<Animator>();
        chirpy.speed = 2;
        Run(0.5f);
        Assert.True(chirpy.bird.GetBool("Flapping"));
        // The bird starts at the perch, 3 units up, and is expected to rest at height 0.5 under
        // the perch and stop flapping within two seconds in all.
        Run(1.5f);
        Assert.True(chirpy.bird.transform.position == new Vector3(20, 0.5f, 20));
        Assert.False(chirpy.bird.GetBool("Flapping"));
    }

    [Fact]
    public void TurtleWalksItsMouthToAThrownDandelion() {
        var turtle = Ball<Turtle>(new Vector3(14, 0.5f, 10), 6, true);
        turtle.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        var walk = turtle.gameObject.AddComponent<Animator>();
        // The mouth sits one unit in front of the turtle's origin, and the flower lies 4 units
        // toward -x. The turtle must therefore make a quarter turn from +z, which alone takes a
        // second at rotationSpeed 90.
        turtle.mouthPoint = Obj("Mouth", new Vector3(0, 0, 1), turtle.transform).transform;
        turtle.moveSpeed = 2;
        turtle.rotationSpeed = 90;
        var flower = Chuck("dandelion", new Vector3(10, 0.5f, 10));
        Run(0.5f);
        Assert.True(walk.GetBool("Walking"));
        Run(4);
        var gap = flower.transform.position - turtle.mouthPoint.position;
        gap.y = 0;
        // The test ignores height and accepts a horizontal mouth-to-flower gap of 0.8 to 1 once
        // walking has stopped.
        Assert.InRange(gap.magnitude, 0.8f, 1f);
        Assert.False(walk.GetBool("Walking"));
    }

    [Fact]
    public void PlayingRumpChasesTheBallWhoseHitKnocksItsTargets() {
        var ball = Ball<Rigidbody>(new Vector3(30, 0.5f, -20), 0.5f);
        ball.gameObject.AddComponent<PlayingRumpBall>();
        var rump = Ball<PlayingRump>(new Vector3(26, 0.5f, -20), 6, true);
        var body = rump.gameObject.AddComponent<Rigidbody>();
        rump.gameObject.AddComponent<BoxCollider>();
        rump.targetLocation = Obj("Goal", new Vector3(26, 0.5f, 100)).transform;
        rump.moveSelfForce = 20;
        rump.moveOtherForce = 5;
        rump.extraGravity = 5;
        // The crate starts about 4.1 units from the rump, inside its 6-radius trigger. It is
        // expected to stay near z -16 for the first 0.2 seconds and then be pushed past -14,
        // toward the goal at z 100.
        var crate = Obj("Crate", new Vector3(27, 0.5f, -16));
        crate.AddComponent<BoxCollider>();
        crate.AddComponent<Rigidbody>();
        Run(0.2f);
        // The ball lies 4 units along +x, so the rump is expected to face right and pick up
        // positive x velocity within 0.2 seconds.
        Assert.True(rump.transform.forward == Vector3.right && body.velocity.x > 0);
        Assert.True(crate.transform.position.z < -15.9f);
        Run(1.5f);
        Assert.True(crate.transform.position.z > -14);
    }

    [Fact]
    public void BatBellMandrakeRotterAndBonkadoodleReactToThrownThings() {
        var bell = Obj("Bell", new Vector3(-30, 1, -30));
        bell.AddComponent<BoxCollider>();
        var ring = bell.AddComponent<AudioSource>();
        ring.clip = new AudioClip("ding");
        var bats = bell.AddComponent<BatBell>();
        bats.particleSystem = bell.AddComponent<ParticleSystem>();
        bats.numBats = 4;
        bats.bats = Enumerable.Range(0, 4).Select(i => Obj("Bat", new Vector3(i, 5, -30))).ToArray();
        var before = bats.bats.ToArray();
        var mandrake = Obj("Mandrake", new Vector3(-30, 1, -20));
        mandrake.AddComponent<BoxCollider>();
        mandrake.AddComponent<MandrakeRotter>().killedPrefab = EngineHost.Prefab("Dead Mandrake");
        // The crate's box spans x 1.5 to 2.5, just past the held cudgel at 1.3. The bonk is
        // expected to send the crate up and toward +x and to emit one particle from the cudgel.
        var crate = Obj("Crate", new Vector3(2, 0.5f, 2)).AddComponent<Rigidbody>();
        crate.gameObject.AddComponent<BoxCollider>();
        EngineHost.Step(Frame);
        Chuck("apple", bell.transform.position);
        Chuck("rotworm", mandrake.transform.position);
        var bonk = Chuck("cudgel", new Vector3(1.3f, 0.5f, 2), true);
        Run(0.1f);
        Assert.True(Played(ring, "ding"));
        Assert.Equal(4, bats.particleSystem.particleCount);
        // Each slot is expected to hold a bat at the old bat's position, while the array no longer
        // holds the same objects as before.
        Assert.True(Enumerable.Range(0, 4).All(i => bats.bats[i].transform.position == new Vector3(i, 5, -30)));
        Assert.False(bats.bats.SequenceEqual(before));
        // The mandrake's object is expected to be gone, with a Dead Mandrake standing at its old
        // position.
        Assert.True(mandrake == null && GameScenes.Find("Dead Mandrake").transform.position == new Vector3(-30, 1, -20));
        Assert.True(crate.velocity.x > 0 && crate.velocity.y > 0);
        Assert.Equal(1, bonk.GetComponent<ParticleSystem>().particleCount);
    }

    [Fact]
    public void FollowerFollowsAndLadybugsJumpInTurn() {
        var follower = Obj("Follower", new Vector3(10, 0, 10)).AddComponent<Follower>();
        follower.target = Obj("Leader", new Vector3(10, 0, 20)).transform;
        follower.speed = 3;
        // At speed 3 toward a leader 10 units away in z, one second puts the follower near z 13.
        // The other 7 units take about 2.3 more seconds, so four seconds leave it within 0.1 of
        // the leader.
        Run(1);
        Assert.InRange(follower.transform.position.z, 12.8f, 13.2f);
        Run(4);
        Assert.True((follower.target.position - follower.transform.position).magnitude <= 0.1f);

        var jumper = Obj("Ladybugs", Vector3.zero).AddComponent<LadybugJumper>();
        jumper.bugaboos = new[] { Obj("Bug", Vector3.zero).AddComponent<Animator>(), Obj("Bug", Vector3.zero).AddComponent<Animator>() };
        jumper.Jump();
        Assert.True(jumper.bugaboos[0].GetBool("Jump") && !jumper.bugaboos[1].GetBool("Jump"));
        // With bug 0's trigger cleared, the next two calls set bug 1 and then bug 0 again. Both
        // are set only if Jump goes through the bugs in turn and wraps round.
        jumper.bugaboos[0].ResetTrigger("Jump");
        jumper.Jump();
        jumper.Jump();
        Assert.True(jumper.bugaboos[0].GetBool("Jump") && jumper.bugaboos[1].GetBool("Jump"));
    }

    [Fact]
    public void AdvancedBillboardFacesTheRegisteredCameraOnChosenAxes() {
        Assert.Same(Camera.main, AdvancedBillboard.camera);
        var board = Obj("Board", new Vector3(5, 3.6f, 5)).AddComponent<AdvancedBillboard>();
        var sprite = board.targetTransform = Obj("Sprite", Vector3.zero, board.transform).transform;
        board.upContext = AdvancedBillboard.UpContext.GlobalY;
        board.onY = true;
        // Turning on Y alone with a global up keeps the sprite level. The expected forward, (-1,
        // 0, -1) normalised, points from (5, 3.6, 5) back toward the x and z origin.
        EngineHost.Step(Frame);
        Assert.True(sprite.forward == new Vector3(-1, 0, -1).normalized);
        // GlobalZ is the camera's forward, so the extreme up (GlobalY) is used.
        board.faceContext = AdvancedBillboard.FaceContext.GlobalX;
        board.upContext = AdvancedBillboard.UpContext.GlobalZ;
        board.extremeUpContext = AdvancedBillboard.UpContext.GlobalY;
        board.onX = board.onZ = true;
        EngineHost.Step(Frame);
        Assert.True(sprite.forward == Vector3.right && sprite.up == Vector3.up);
    }

    [Fact]
    public void CubeyDudePicksTheSpriteByCameraAngle() {
        var cube = Obj("Cubey", Vector3.zero);
        var sprite = Obj("Sprite", Vector3.zero, cube.transform);
        var dude = cube.AddComponent<CubeyDude>();
        var s = new[] { new Sprite(), new Sprite(), new Sprite() };
        dude.sprites = s;
        dude.topSprite = new Sprite();
        dude.bottomSprite = new Sprite();
        dude.spriteTransform = sprite.transform;
        dude.spriteRenderer = sprite.AddComponent<SpriteRenderer>();
        // Each view moves and turns the cube, takes one frame and returns the chosen sprite. The
        // defaults put the cube 10 along z at height 1.6, while y -8.4 and 11.6 put it 10 below
        // and 10 above that height.
        Sprite View(float yaw, float y = 1.6f, float z = 10) {
            cube.transform.position = new Vector3(0, y, z);
            cube.transform.eulerAngles = new Vector3(0, yaw, 0);
            EngineHost.Step(Frame);
            return dude.spriteRenderer.sprite;
        }
        Assert.Same(s[2], View(0));
        Assert.True(sprite.transform.forward == Vector3.back);
        Assert.Same(s[0], View(180));
        Assert.Same(s[1], View(90));
        Assert.True(sprite.transform.localScale.x > 0);
        // Yaw 90 and -90 give the same side sprite, told apart by the sign of the sprite's x
        // scale.
        Assert.Same(s[1], View(-90));
        Assert.True(sprite.transform.localScale.x < 0);
        Assert.Same(dude.topSprite, View(0, -8.4f, 0));
        Assert.Same(dude.bottomSprite, View(0, 11.6f, 0));
        dude.angleBehavior = CubeyDude.AngleBehavior.AngleSnappy;
        // With AngleSnappy, the view from above is expected to tilt the sprite so its up points
        // along +z.
        View(0, -8.4f, 0);
        Assert.True(Vector3.Dot(sprite.transform.up, Vector3.forward) > 0.99f);
    }

    [Fact]
    public void AnimatedTextureCyclesSortedTexturesAtItsSpeed() {
        var tex = new[] { "c", "a", "b" }.Select(n => new Texture { name = n }).ToArray();
        var anim = Obj("Water", Vector3.zero).AddComponent<AnimatedTexture>();
        anim.textures = tex;
        anim.targetMaterial = new Material();
        anim.targetTexture = "_MainTex";
        anim.speed = 4;
        // Sorted by name, the textures run a, b, c, that is tex[1], tex[2], tex[0]. After the
        // first frame the test expects b, then c, then a again as it wraps, after each 0.3
        // seconds, a little over 1/4 second at speed 4.
        EngineHost.Step(Frame);
        Assert.Same(tex[2], anim.targetMaterial.GetTexture("_MainTex"));
        Run(0.3f);
        Assert.Same(tex[0], anim.targetMaterial.GetTexture("_MainTex"));
        Run(0.3f);
        Assert.Same(tex[1], anim.targetMaterial.GetTexture("_MainTex"));
    }
}
