/*
 * Play resets the engine host and then calls Register, which has to come first: Register fills the
 * static prefab fields and hands the two builder methods to the host, and the builders read those
 * fields when their scenes load. The UI builder creates the item templates, the player with its
 * camera head, and the UI objects, then wires them into Interacter, Hand and DialogUI, which hold
 * references to one another. The zone builder places ground, an entry point, a talking signpost, a
 * loose apple and one enemy. MouseOn and Find serve Program's scripted input, and Child and Make
 * are the builders' helpers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part that Unity's editor data would play: registers the "ui_container" scene with the
/// player rig, one zone, and the "Dropped Item" resource, and builds them. Art is blank: empty
/// prefabs and named clips.
/// </summary>
public static class GameScenes {
    /// <summary>
    /// The same string is the name the zone builder is registered under and the name Play loads.
    /// </summary>
    public const string Zone = "meadow";
    /// <summary>
    /// It is shared by Screen.area, the camera's aspect (640 / 480 = 1.333) and MouseOn, so MouseOn
    /// inverts exactly the mapping that Screen.GetScreenRay applies.
    /// </summary>
    public static readonly Rect ScreenArea = new Rect(0, 0, 640, 480);

    /// <summary>
    /// These four are null until Register runs, so calling the builders or MakeItem before Register
    /// fails with a NullReferenceException.
    /// </summary>
    static GameObject droppedItemPrefab;
    static GameObject chuckedPrefab;
    static GameObject fistPrefab;
    static Dictionary<string, GameObject> itemPrefabs;

    /// <summary>
    /// A reset world with both scenes loaded, as Play in the editor starts it; the first frame
    /// runs the Start messages.
    /// </summary>
    public static void Play() {
        // Reset clears registered scenes and resources, so Register has to follow it rather than
        // precede it.
        EngineHost.Reset();
        Register();
        EngineHost.LoadScene("ui_container");
        EngineHost.LoadScene(Zone);
    }

    public static void Register() {
        // Each of the seven ids gets an empty asset prefab of the same name; MakeItem's lookup
        // throws KeyNotFoundException for any other id, and ToDictionary throws if an id is listed
        // twice.
        itemPrefabs = new[] { "hand", "head", "cudgel", "apple", "catty_wampus", "dandelion", "rotworm" }
            .ToDictionary(id => id, id => EngineHost.Prefab(id));
        fistPrefab = EngineHost.Prefab("fist");
        droppedItemPrefab = MakeDroppedItemPrefab();
        chuckedPrefab = MakeChuckedPrefab();
        // Registered under this path, so a Resources lookup of "Dropped Item" returns this prefab.
        EngineHost.RegisterResource("Dropped Item", droppedItemPrefab);
        EngineHost.RegisterScene("ui_container", BuildUiContainer);
        EngineHost.RegisterScene(Zone, BuildZone);
    }

    /// <summary>
    /// The clip names come from the id, so "apple" gets "apple attack", "apple pickup" and "apple
    /// drop"; tags are copied into a new list rather than keeping the params array.
    /// </summary>
    public static Item MakeItem(string id, string name, int durability, int weaponDamage, params string[] tags) {
        return new Item {
            id = id, name = name, durability = durability, weaponDamage = weaponDamage, prefab = itemPrefabs[id],
            attackSound = new AudioClip(id + " attack"), pickupSound = new AudioClip(id + " pickup"), dropSound = new AudioClip(id + " drop"),
            tags = tags.ToList(),
        };
    }

    /// <summary>
    /// Where the mouse must be, in the Screen's area, to aim the main camera at a world point.
    /// </summary>
    public static Vector2 MouseOn(Vector3 point) {
        // This inverts the stub Camera.ViewportPointToRay. The point is moved into camera space,
        // and its x/z and y/z slopes are divided by the half-view tangents to get 0..1 viewport
        // coordinates, which are then scaled into ScreenArea. Example with fov 60 and aspect
        // 1.333: tan is 0.577, so local (1, 0, 2) gives x = 0.5 / 0.770 * 0.5 + 0.5 = 0.825, which
        // is 528 px, and y = 0.5, which is 240 px. Only points in front of the camera (local.z >
        // 0) make sense.
        var camera = Camera.main;
        var local = Quaternion.Inverse(camera.transform.rotation) * (point - camera.transform.position);
        float tan = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float x = local.x / local.z / (tan * camera.aspect) * 0.5f + 0.5f;
        float y = local.y / local.z / tan * 0.5f + 0.5f;
        return new Vector2(ScreenArea.x + x * ScreenArea.width, ScreenArea.y + y * ScreenArea.height);
    }

    public static GameObject Find(string name) {
        // Returns null when no object has the name; when several share it, the one returned
        // depends on the order FindObjectsOfType yields.
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
    }

    /// <summary>
    /// A null parent leaves the object at the root, where localPosition is its world position.
    /// </summary>
    public static GameObject Child(string name, Transform parent, Vector3 localPosition = default(Vector3)) {
        var go = new GameObject(name);
        if (parent != null) {
            go.transform.SetParent(parent);
        }
        // Set after SetParent so the offset is measured from the parent, whatever the world
        // position was before parenting.
        go.transform.localPosition = localPosition;
        return go;
    }

    static T Make<T>(string name, Transform parent) where T : Component {
        return Child(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// The trigger sphere makes the item detectable without blocking movement, and the item is
    /// shown at the "Item Position" child, half a unit above the origin.
    /// </summary>
    static GameObject MakeDroppedItemPrefab() {
        var prefab = EngineHost.Prefab("Dropped Item");
        var position = Child("Item Position", prefab.transform, new Vector3(0, 0.5f, 0));
        prefab.AddComponent<SphereCollider>().isTrigger = true;
        prefab.AddComponent<DroppedItem>().itemPosition = position.transform;
        return prefab;
    }

    /// <summary>
    /// Everything built here sits on an asset made by EngineHost.Prefab, which gets no messages
    /// until it is instantiated.
    /// </summary>
    static GameObject MakeChuckedPrefab() {
        var prefab = EngineHost.Prefab("Chucked Thing");
        prefab.AddComponent<Rigidbody>();
        prefab.AddComponent<SphereCollider>();
        prefab.AddComponent<SpringJoint>();
        prefab.AddComponent<AudioSource>();
        prefab.AddComponent<GiveItemInteractable>();
        var bonk = prefab.AddComponent<Bonkadoodle>();
        bonk.poffs = prefab.AddComponent<ParticleSystem>();
        bonk.force = 5;
        var chucked = prefab.AddComponent<ChuckedThing>();
        chucked.lineRenderer = prefab.AddComponent<LineRenderer>();
        chucked.itemContainer = Make<ItemContainer>("Item", prefab.transform);
        chucked.handContainer = Make<ItemContainer>("Hand", prefab.transform);
        return prefab;
    }

    static void BuildUiContainer() {
        // ItemDatabase.MakeItem clones the first template whose id matches, so these ids are the
        // ones the scenes can ask for, such as the apple's itemTemplate.
        var database = new GameObject("Item Database").AddComponent<ItemDatabase>();
        database.items = new[] {
            MakeItem("hand", "hand", 1, 0, "hand"),
            MakeItem("head", "head", 1, 0, "head"),
            MakeItem("cudgel", "cudgel", 1, 2, "weapon"),
            MakeItem("apple", "apple", 1, 1, "food"),
            MakeItem("catty_wampus", "catty wampus", 1, 1, "catty_wampus"),
            MakeItem("dandelion", "dandelion", 1, 0, "dandelion"),
            MakeItem("rotworm", "rotworm", 1, 0, "rotworm"),
        };

        var player = new GameObject("Player");
        player.tag = "Player";
        // Kinematic and without gravity, so the physics step does not move the player; movement is
        // left to the drifter.
        var body = player.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        var drifter = player.AddComponent<FirstPersonDrifter>();
        // No CharacterController is added in this method, so this line depends on adding
        // FirstPersonDrifter having brought one along; otherwise GetComponent returns null and the
        // assignment throws.
        player.GetComponent<CharacterController>().radius = 0.3f;
        player.AddComponent<AudioSource>();
        // Yaw is turned on the body and pitch on the head, so looking up and down tilts only the
        // camera.
        player.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseX;
        var interacter = player.AddComponent<Interacter>();

        var head = Child("Head", player.transform, new Vector3(0, 0.6f, 0));
        // The stub's Camera.main returns the first enabled camera with this tag, and MouseOn and
        // the host's render step both go through Camera.main.
        head.tag = "MainCamera";
        var camera = head.AddComponent<Camera>();
        camera.aspect = ScreenArea.width / ScreenArea.height;
        head.AddComponent<EveryonesFavoriteCamera>();
        head.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseY;

        var ui = new GameObject("UI");
        var screen = Make<Screen>("Screen", ui.transform);
        screen.worldCamera = camera;
        screen.area = ScreenArea;

        interacter.screen = screen;
        interacter.fadeOutGroup = Make<CanvasGroup>("Fade", ui.transform);
        // The fade starts fully transparent.
        interacter.fadeOutGroup.alpha = 0;
        interacter.labelText = Make<Text>("Label", ui.transform);
        interacter.notificationAnimator = Make<Animator>("Notification", ui.transform);
        interacter.notificationText = interacter.notificationAnimator.gameObject.AddComponent<Text>();
        // The six heart animators must be assigned before ResetHeartAnimators runs, since that
        // call works on this array.
        interacter.heartAnimators = Enumerable.Range(0, 6).Select(i => Make<Animator>("Heart " + i, ui.transform)).ToArray();
        interacter.ResetHeartAnimators();
        interacter.headAnimator = Make<Animator>("Head Portrait", ui.transform);
        interacter.uiAnimator = ui.AddComponent<Animator>();
        interacter.headTransform = head.transform;
        interacter.weaponContainer = Make<UnityEventHelper>("Weapon Container", ui.transform).gameObject;
        interacter.newItemContainer = Make<UnityEventHelper>("New Item Container", ui.transform).gameObject;
        interacter.cursorItemContainer = Make<ItemContainer>("Cursor", ui.transform);
        interacter.gloveItemContainers = new[] { Make<ItemContainer>("Left Glove", ui.transform), Make<ItemContainer>("Right Glove", ui.transform) };
        interacter.handWeaponPrefab = fistPrefab;
        interacter.chuckedPrefab = chuckedPrefab;
        interacter.chuckForce = 30;
        interacter.drifter = drifter;
        // Four slots, each with its own ItemContainer on the same object; Program later clicks
        // slot 0.
        interacter.itemButtons = Enumerable.Range(0, 4).Select(i => {
            var button = Make<ItemButton>("Item Slot " + i, ui.transform);
            button.itemContainer = button.gameObject.AddComponent<ItemContainer>();
            return button;
        }).ToArray();
        interacter.weaponParent = Child("Weapon", head.transform).transform;
        interacter.hatParent = Child("Hat", head.transform).transform;
        interacter.punchSound = new AudioClip("punch");
        interacter.hurtSound = new AudioClip("hurt");
        interacter.healSound = new AudioClip("heal");
        interacter.clickSound = new AudioClip("click");
        interacter.hoverAudioSource = Make<AudioSource>("Hover Audio", ui.transform);
        interacter.hoverSounds = new[] { new AudioClip("hover 1"), new AudioClip("hover 2") };
        interacter.failSounds = Enumerable.Range(0, 4).Select(i => new AudioClip("fail " + i)).ToArray();
        interacter.warningAudioSource = Make<AudioSource>("Warning Audio", ui.transform);
        interacter.initialZonePoint = "";

        // The hand shows its item at its own transform.
        var hand = Make<Hand>("Hand", ui.transform);
        hand.gameObject.AddComponent<Animator>();
        hand.itemPosition = hand.transform;
        hand.droppedItemPrefab = droppedItemPrefab;
        hand.hoverText = Make<Text>("Hover Text", ui.transform);
        hand.hoverTextAnimator = hand.hoverText.gameObject.AddComponent<Animator>();
        hand.itemContainer = Make<ItemContainer>("Hand Item", hand.transform);
        hand.skullAnimator = Make<Animator>("Skull", ui.transform);
        // Hand, Interacter and DialogUI all share the one "Head Portrait" animator.
        hand.headAnimator = interacter.headAnimator;
        hand.durabilityGroup = Make<CanvasGroup>("Durability", ui.transform);
        hand.durabilityText = hand.durabilityGroup.gameObject.AddComponent<Text>();
        hand.interacter = interacter;
        // The hand and the interacter hold references to each other, so both assignments are
        // needed.
        interacter.hand = hand;
        // This is the Animator added to the hand a few lines up, read back with GetComponent.
        interacter.handAnimator = hand.GetComponent<Animator>();

        var dialog = Make<DialogUI>("Dialog", ui.transform);
        dialog.canvasGroup = dialog.gameObject.AddComponent<CanvasGroup>();
        // The dialog starts hidden.
        dialog.canvasGroup.alpha = 0;
        dialog.inputField = Make<InputField>("Dialog Input", dialog.transform);
        dialog.responseGroup = Make<CanvasGroup>("Response", dialog.transform);
        dialog.responseText = dialog.responseGroup.gameObject.AddComponent<Text>();
        dialog.responseNameText = Make<Text>("Response Name", dialog.transform);
        dialog.animator = dialog.gameObject.AddComponent<Animator>();
        dialog.headAnimator = interacter.headAnimator;
        dialog.questJingle = new AudioClip("quest jingle");
        dialog.helloJingle = new AudioClip("hello jingle");
        interacter.dialogUI = dialog;

        // A trigger sphere of radius 8 that moves with the player; the DialogCollider on it and
        // the DialogUI reference each other.
        var talk = Make<SphereCollider>("Talk Collider", player.transform);
        talk.isTrigger = true;
        talk.radius = 8;
        talk.gameObject.AddComponent<DialogCollider>().dialogUI = dialog;
        dialog.talkCollider = talk;
    }

    static void BuildZone() {
        var ground = new GameObject("Ground").AddComponent<BoxCollider>();
        // A 100 x 1 x 100 box centred at y = -0.5, so its top face lies at y = 0.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.size = new Vector3(100, 1, 100);

        // With no parent, the entry point sits at world (0, 1, 0).
        Child("Entry", null, new Vector3(0, 1, 0)).AddComponent<ZoneEntryPoint>();

        var sign = Child("Signpost", null, new Vector3(0, 1, 8));
        sign.AddComponent<BoxCollider>();
        var signpost = sign.AddComponent<DialogInteractable>();
        signpost.name = "signpost";
        signpost.talkerName = "Signpost";
        signpost.actions = new[] { new DialogAction { useItemTag = "", message = "", response = "Welcome to the [meadow]. Mind the gnasher!", unityEvent = new UnityEngine.Events.UnityEvent() } };
        var talker = sign.AddComponent<Talker>();
        // Talker.GetChoice lowercases both sides and tests Contains, so Program's typed "what
        // gnasher?" selects this choice.
        talker.choices = new[] { new Talker.DialogChoice { words = new[] { "gnasher" }, response = "It bites, but [apples] hurt it.", callback = new UnityEngine.Events.UnityEvent() } };

        // A loose apple already lying in the zone; its itemTemplate matches the "apple" template
        // id.
        var apple = Child("Apple", null, new Vector3(-2, 0, 5)).AddComponent<DroppedItem>();
        apple.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        apple.itemPosition = apple.transform;
        apple.itemTemplate = "apple";

        var gnasher = Child("Gnasher", null, new Vector3(3, 1, 12));
        gnasher.AddComponent<CharacterController>();
        var enemy = gnasher.AddComponent<Enemy>();
        enemy.name = "Gnasher";
        // Two health points, which is what the apple Program throws has to wear down.
        enemy.health = 2;
        enemy.damage = 1;
        enemy.speed = 2;
        enemy.wanderRadius = 1;
        enemy.minWaitTime = 1;
        enemy.maxWaitTime = 2;
        enemy.enemyAnimator = gnasher.AddComponent<Animator>();
        enemy.alertSound = new AudioClip("gnasher alert");
        // On defeat it can drop an apple.
        enemy.lootTable = new[] { new Enemy.Loot { dropTag = "", itemTemplate = "apple" } };
        var aggro = Make<SphereCollider>("Aggro Radius", gnasher.transform);
        aggro.isTrigger = true;
        aggro.radius = 3;
        // Layer 2 is Unity's built-in Ignore Raycast layer, so in Unity the default raycast mask
        // lets hover rays pass through this aggro sphere and reach the gnasher itself.
        aggro.gameObject.layer = 2;
        var radius = aggro.gameObject.AddComponent<AggroRadius>();
        radius.enemy = enemy;
        radius.isAggro = true;
    }
}
