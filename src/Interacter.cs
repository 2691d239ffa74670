/*
 * Player controller, reached by other code through the static instance set in Start. Each frame it
 * raycasts under the mouse to set the hover text. On a left click it either throws the item in
 * hand or builds an InteractionContext and calls Perform on the Interactable hit. It also tracks
 * health shown as hearts of two points each, shows the glove, hat and weapon models, keeps a list
 * of enemies in combat, and shows timed notifications. It moves between additively loaded scenes
 * with a fade and reloads the checkpoint zone when health reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Interacter : MonoBehaviour {

    public static Interacter instance;

    /// <summary>
    /// SetHealth keeps this between 0 and maxHealth.
    /// </summary>
    int health;
    int maxHealth;

    public Screen screen;
    public CanvasGroup fadeOutGroup;

    public Text labelText;
    public Animator notificationAnimator;
    public Text notificationText;

    public Animator[] heartAnimators;
    public Animator headAnimator;
    public Animator uiAnimator;
    public Animator handAnimator;

    public Transform headTransform;

    public GameObject weaponContainer;
    public GameObject newItemContainer;

    public ItemContainer cursorItemContainer;
    public ItemContainer[] gloveItemContainers;

    public GameObject handWeaponPrefab;
    public GameObject chuckedPrefab;
    public float chuckForce;

    /// <summary>
    /// The last weapon thrown with held set to true; the next such throw destroys and replaces it.
    /// </summary>
    private GameObject thrownItem;

    public DialogUI dialogUI;
    public FirstPersonDrifter drifter;

    private bool dialogActive;
    /// <summary>
    /// True from the start of a zone change until one second after arrival. ChangeZone does nothing
    /// while it is set.
    /// </summary>
    public bool isZoning;

    private Action currentAction;
    private float actionTimeRemaining;

    public Hand hand;
    /// <summary>
    /// The loaded scene other than ui_container; it is the scene unloaded on the next zone change.
    /// </summary>
    string currentSceneName;

    string checkpointZone;
    string checkpointZonePoint;
    /// <summary>
    /// One slot per item button, filled with clones by SetCheckpoint.
    /// </summary>
    Item[] checkpointItems;

    public ItemButton[] itemButtons;

    Item heldWeapon;
    Item glove;
    Item hat;
    public Transform weaponParent;
    public Transform hatParent;

    /// <summary>
    /// Enemies currently fighting the player, each listed once, kept by Engage and Disengage.
    /// </summary>
    List<Enemy> aggroList = new List<Enemy>();

    public AudioClip punchSound;
    public AudioClip hurtSound;
    public AudioClip healSound;
    public AudioClip clickSound;
    public AudioSource hoverAudioSource;
    public AudioClip[] hoverSounds;
    public AudioClip[] failSounds;

    public AudioSource warningAudioSource;

    public string initialZonePoint;

    /// <summary>
    /// Needs instance to be set and an AudioSource on the player. Null clips are skipped, so
    /// callers can pass sounds left unassigned.
    /// </summary>
    public static void PlaySound(AudioClip clip) {
        if (clip != null) {
            Interacter.instance.GetComponent<AudioSource>().PlayOneShot(clip);
        }
    }
	
	void Start () {
        // Set first, because PlaySound and other objects reach the player through it.
        Interacter.instance = this;

        // Max health must be set before SetHealth, which clamps to it; 12 points at two per heart.
        SetMaxHealth(12);
        SetHealth(maxHealth);

        checkpointItems = new Item[itemButtons.Length];

        Cursor.visible = false;

        // When several scenes are loaded, the last one not named ui_container becomes current.
        for (int i = 0; i < SceneManager.sceneCount; i++) {
            string sceneName = SceneManager.GetSceneAt(i).name;
            if (sceneName != "ui_container") {
                currentSceneName = sceneName;
            }
        }

        SetGlove(ItemDatabase.MakeItem("hand"));
        SetHat(ItemDatabase.MakeItem("head"));
        SetWeapon(ItemDatabase.MakeItem("cudgel"));
        // The starting scene, with an empty entry point, is the first checkpoint.
        SetCheckpoint(currentSceneName, "");
        GoToZoneEntry(initialZonePoint);
    }

    private void Update() {
        DoMouseActions();
    }

    public void ThrowItem(Item item, bool held) {
        var ray = screen.GetScreenRay();
        // Starts the thrown object one unit along the screen ray, in front of the player.
        Vector3 start = transform.position + ray.direction * 1f;
        var thrown = Instantiate(chuckedPrefab, start, Quaternion.identity);
        var clone = item.Clone();
        // The thrown copy gets durability 1; the original's durability is handled below.
        clone.durability = 1;
        thrown.GetComponent<ChuckedThing>().SetItem(clone, held);
        thrown.GetComponent<Rigidbody>().AddForce(ray.direction * chuckForce, ForceMode.Impulse);
        thrown.GetComponent<Rigidbody>().AddTorque(UnityEngine.Random.onUnitSphere * 10.0f, ForceMode.Impulse);
        thrown.transform.rotation = transform.rotation;

        // A throw from the hand costs one durability, and the item leaves the hand at 0, so
        // durability 3 allows three throws. A held weapon throw leaves the inventory alone but
        // replaces the previous thrown weapon, so only one exists at a time.
        if (!held) {
            hand.GetItem().durability--;
            if (hand.GetItem().durability <= 0) {
                hand.SetItem(null);
            }
        }
        else {
            Destroy(thrownItem);
            thrownItem = thrown;
        }
    }

    private void DoMouseActions() {
        // The raycast reaches at most 100 units.
        var hit = screen.GetHoverRaycast(100.0f);

        // Off any Interactable, the hover text clears.
        Interactable interactable = null;
        if (hit.collider != null) {
            interactable = hit.collider.GetComponent<Interactable>();
        }
        HoverInteractable(interactable);

        // An empty-hand click plays the click animation and sound here and can still reach an
        // Interactable below.
        if (Input.GetMouseButtonDown(0) && hand.GetItem() == null) {
			Cursor.visible = false;
			handAnimator.SetTrigger("Click");
            PlaySound(clickSound);
        }

        // With an item in hand, a click over the screen throws it and skips the Interactable, even
        // if one is under the cursor.
        if (Input.GetMouseButtonDown(0) && screen.IsMouseOver() && hand.GetItem() != null) {
            ThrowItem(hand.GetItem(), false);
        }
        else if (Input.GetMouseButtonDown(0) && interactable != null) {
            var context = new Interactable.InteractionContext();
            context.interacter = this;
            context.heldItem = hand.GetItem();
            context.position = hit.point;

            interactable.Perform(context);
        }
    }

    public bool IsWearingTag(string tag) {
        // Only the glove and hat count as worn.
        return (GetGlove() != null && GetGlove().HasTag(tag)) ||
            (GetHat() != null && GetHat().HasTag(tag));
    }

    public void SetWeapon(Item item) {
        SetItemContainerItem(item, weaponParent);
        heldWeapon = item;
    }

    public Item GetGlove() {
        return glove;
    }

    public void SetGlove(Item item) {
        cursorItemContainer.SetItem(item);
        foreach (var container in gloveItemContainers) {
            container.SetItem(item);
        }
        glove = item;
    }

    public void SetHat(Item item) {
        SetItemContainerItem(item, hatParent);
        hat = item;
    }

    public Item GetHat() {
        return hat;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays steady through the loop.
    /// The new model then takes the slot with its local transform reset.
    /// </summary>
    public void SetItemContainerItem(Item item, Transform parent) {
        for (int i = 0; i < parent.childCount; i++) {
            Destroy(parent.GetChild(i).gameObject);
        }
        var itemInstance = Instantiate(item.prefab);
        itemInstance.transform.SetParent(parent);
        itemInstance.transform.localPosition = Vector3.zero;
        itemInstance.transform.localRotation = Quaternion.identity;
        itemInstance.transform.localScale = Vector3.one;
    }

    public Item GetWeapon() {
        return heldWeapon;
    }

    public void Engage(Enemy enemy) {
        if (!aggroList.Contains(enemy)) {
            // The notice shows only the first time an enemy is listed. enemy.name is the
            // Interactable name field used for hover text.
            ShowFailMessage(enemy.name + " approacheth!");
            aggroList.Add(enemy);
        }
        UpdateAggroList();
    }

    public void Disengage(Enemy enemy) {
        if (aggroList.Contains(enemy)) {
            aggroList.Remove(enemy);
        }
        UpdateAggroList();
    }

    public void UpdateAggroList() {
    }

    public void HoverInteractable(Interactable interactable) {
        SetHoverText(interactable == null ? "" : interactable.name);
    }

    public void ClearHoverInteractable() {
        HoverInteractable(null);
    }

    public void SetHoverText(string text) {
        // A hover sound plays only for non-empty text that differs from what the hand already
        // shows, so resting on one object stays silent.
        if (text != ""
            && text != null
            && text != hand.GetHoverText()) {
            var i = UnityEngine.Random.Range(0, hoverSounds.Length);
            hoverAudioSource.PlayOneShot(hoverSounds[i]);
        }
        hand.SetHoverText(text);
    }

    public void SetHealth(int health) {
        // Clamped to 0..maxHealth. Reaching 0 reloads the checkpoint, and 2 or less turns on the
        // warning sound.
        health = Mathf.Clamp(health, 0, maxHealth);
        this.health = health;

        if (this.health <= 0) {
            LoadCheckpoint();
        }

        if (this.health <= 2) {
            warningAudioSource.gameObject.SetActive(true);
        }
        else {
            warningAudioSource.gameObject.SetActive(false);
        }
    }

    public void ResetHeartAnimators() {
        foreach (var heart in heartAnimators) {
            // Each heart holds two points, so 2 shows it full; used once a death has restored full
            // health.
            heart.SetInteger("Health", 2);
        }
    }

    public void SetMaxHealth(int maxHealth) {
        this.maxHealth = maxHealth;
    }

    public void Hurt(int amount) {
        int oldHealth = this.health;

        SetHealth(this.health - amount);
        headAnimator.SetTrigger("Damage");

        GetComponent<AudioSource>().PlayOneShot(hurtSound);

        // Heart i covers points 2i to 2i+2 and gets health minus 2i. It flashes Hit when its range
        // overlapped the loss. For example, going from 7 to 4 hits hearts 2 and 3. Heart 1 is
        // spared because 4 < 4 is false.
        for (int i = 0; i < heartAnimators.Length; i++) {
            int heartMin = i * 2;
            int heartMax = (i + 1) * 2;
            heartAnimators[i].SetInteger("Health", this.health - heartMin);
            if (oldHealth > heartMin && this.health < heartMax) {
                heartAnimators[i].SetTrigger("Hit");
            }
        }
    }

    public void Heal (int amount) {
        int oldHealth = this.health;

        SetHealth(this.health + amount);

        GetComponent<AudioSource>().PlayOneShot(healSound);

        // This mirrors Hurt for gains. Going from 3 to 6 flashes Heal on hearts 1 and 2. Heart 3
        // is skipped because 6 > 6 is false.
        for (int i = 0; i < heartAnimators.Length; i++) {
            int heartMin = i * 2;
            int heartMax = (i + 1) * 2;
            heartAnimators[i].SetInteger("Health", this.health - heartMin);
            if (oldHealth < heartMax && this.health > heartMin) {
                heartAnimators[i].SetTrigger("Heal");
            }
        }
    }

    public void Attack(Enemy target, Item heldItem) {
        uiAnimator.SetTrigger("Attack");
        headAnimator.SetTrigger("Attack");
        // A bare-handed attack shows handWeaponPrefab. The weapon model is cleared one second
        // later by ClearWeaponContainer.
        var weaponPrefab = heldItem != null ? heldItem.prefab : handWeaponPrefab;
        var weapon = Instantiate(weaponPrefab);
        weapon.transform.SetParent(weaponContainer.transform);
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localRotation = Quaternion.identity;
        StartCoroutine(ClearWeaponContainer());
    }

    public void UseItem(Item usedItem, Item newItem) {
        // Both containers need a UnityEventHelper. Old models are cleared before the new ones are
        // added.
        weaponContainer.GetComponent<UnityEventHelper>().DestroyAllChildren();
        newItemContainer.GetComponent<UnityEventHelper>().DestroyAllChildren();

        if (usedItem != null && usedItem.prefab != null) {
            var weapon = Instantiate(usedItem.prefab);
            weapon.transform.SetParent(weaponContainer.transform);
            weapon.transform.localPosition = Vector3.zero;
            weapon.transform.localRotation = Quaternion.identity;
            weapon.transform.localScale = Vector3.one;
        }

        if (newItem != null && newItem.prefab != null) {
            var newItemInstance = Instantiate(newItem.prefab);
            newItemInstance.transform.SetParent(newItemContainer.transform);
            newItemInstance.transform.localPosition = Vector3.zero;
            newItemInstance.transform.localRotation = Quaternion.identity;
            newItemInstance.transform.localScale = Vector3.one;
        }

        // GetItem plays when the hand now holds a different, non-null item, compared by reference;
        // otherwise UseItem plays.
        if (usedItem != newItem && newItem != null) {
            uiAnimator.SetTrigger("GetItem");
        }
        else {
            uiAnimator.SetTrigger("UseItem");
        }
    }

    IEnumerator ClearWeaponContainer() {
        yield return new WaitForSeconds(1.0f);
        weaponContainer.GetComponent<UnityEventHelper>().DestroyAllChildren();
    }

    public void ShowFailMessage(string message) {
        if (message != "") {
            // Longer messages pick later fail sounds, one step per five characters, capped at the
            // last one: 23 characters gives index 4. An empty message shows nothing.
            int sound = message.Length / 5;
            sound = Math.Min(sound, failSounds.Length - 1);
            PlaySound(failSounds[sound]);

            StartCoroutine(ShowFailMessageCoro(message, 3.0f));
        }
    }

    IEnumerator ShowFailMessageCoro(string notificationText, float timer) {
        notificationAnimator.SetBool("Visible", true);
        // The text is written through Utils.TweenText before the 3-second hold begins.
        yield return Utils.TweenText(this.notificationText, notificationText, 50.0f);
        while (timer > 0.0f) {
            timer -= Time.deltaTime;
            yield return null;
        }
        // Hides the panel only if no newer message has replaced the text, so a later message keeps
        // it visible.
        if (this.notificationText.text == notificationText) {
            notificationAnimator.SetBool("Visible", false);
        }
    }

    public void ClickInteractable(Interactable target, Vector3 position) {
        var context = new Interactable.InteractionContext();
        context.interacter = this;
        context.heldItem = Hand.instance.GetItem();
        context.position = position;
        target.Perform(context);

        // Enemies get no use/get animation. Comparing the hand item before and after Perform tells
        // UseItem whether something new was received.
        if (!(target is Enemy)) {
            UseItem(context.heldItem, Hand.instance.GetItem());
        }
    }

    /// <summary>
    /// Collects the buttons' items and the hand's item, skipping empty slots.
    /// </summary>
    public Item[] GetItems() {
        var output = new List<Item>();

        foreach(var button in itemButtons) {
            if (button.GetItem() != null) {
                output.Add(button.GetItem());
            }
        }

        if (Hand.instance.GetItem() != null) {
            output.Add(Hand.instance.GetItem());
        }

        return output.ToArray();
    }

    public bool HasItemWithTag(string tag) {
        var items = GetItems();
        foreach (var item in items) {
            if (item.HasTag(tag)) {
                return true;
            }
        }

        return false;
    }

    public void SetDialogActive(bool inDialog) {
        dialogActive = !dialogActive;
        // The dialog UI and paused movement both follow inDialog.
        dialogUI.SetActive(inDialog);
        drifter.movementPaused = inDialog;
    }

    public void SetCheckpoint(string zoneName, string zoneEntryPoint) {
        checkpointZone = zoneName;
        checkpointZonePoint = zoneEntryPoint;
        // Each slot stores a clone of the button's item, or null when the button is empty.
        for (int i = 0; i < itemButtons.Length; i++) {
            var item = itemButtons[i].GetItem();
            checkpointItems[i] = item != null ? item.Clone() : null;
        }
    }

    public void LoadCheckpoint() {
        // Passes died so that health and hearts refill after the reload.
        ChangeZone(checkpointZone, checkpointZonePoint, true);
    }

    public void AlignWithTransform(Transform transform) {
        this.transform.position = transform.position;
        // Only the yaw is copied, which keeps the player upright.
        this.transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
    }

    public void GoToZoneEntry(string entryPointId) {
        var point = ZoneEntryPoint.FindByName(entryPointId);
        var location = point.transform;
        AlignWithTransform(location);
    }

    public void ChangeZone(string sceneName, string entryPointId, bool died = false) {
        if (!isZoning) {
            // Loads additively with activation held back, so the new scene appears only after the
            // fade-out.
            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            operation.allowSceneActivation = false;

            // Every zone change also makes its destination the checkpoint.
            checkpointZone = sceneName;
            checkpointZonePoint = entryPointId;

            StartCoroutine(ChangeZoneCoro(operation, sceneName, entryPointId, died));
        }
    }

    IEnumerator ChangeZoneCoro(AsyncOperation operation, string sceneName, string entryPointId, bool died = false) {
        const float FADE_OUT_SPEED = 1.0f;

        float t = 1.0f;

        isZoning = true;
        // Fade-out: alpha rises from 0 to 1 over about one second.
        while (t > 0.0f) {
            t -= Time.deltaTime * FADE_OUT_SPEED;
            fadeOutGroup.alpha = 1.0f - t;
            yield return null;
        }

        // Parks the player far from any scene content while the scenes swap.
        transform.position = new Vector3(-500.0f, -500.0f, -500.0f);

        operation.allowSceneActivation = true;
        while (!operation.isDone) {
            yield return null;
        }

        // The old scene is unloaded only after the new one has finished loading, which then
        // becomes the active scene.
        SceneManager.UnloadScene(currentSceneName);
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));

        currentSceneName = sceneName;
        GoToZoneEntry(entryPointId);
        // Keeps isZoning set for one more second.
        StartCoroutine(HorribleZoneHack());

        // After a death, health and hearts refill only once the player stands at the checkpoint
        // entry.
        if (died) {
            SetHealth(maxHealth);
            ResetHeartAnimators();
        }

        // t ended at or just below 0, so alpha falls from about 1 back to 0.
        while (t < 1.0) {
            t += Time.deltaTime * FADE_OUT_SPEED;
            fadeOutGroup.alpha = 1.0f - t;
            yield return null;
        }
    }

    /// <summary>
    /// Holds isZoning for one second after arrival, which blocks further ChangeZone calls during
    /// that time.
    /// </summary>
    IEnumerator HorribleZoneHack() {
        float t = 1.0f;
        while (t > 0.0f) {
            t -= Time.deltaTime;
            yield return null;
        }

        isZoning = false;
    }

    public void TeleportTo(Transform location) {
        StartCoroutine(TeleportCoro(location));
    }

    IEnumerator TeleportCoro(Transform location) {
        // Three times the zone-change fade speed: each half takes about a third of a second.
        const float FADE_OUT_SPEED = 3.0f;

        float t = 1.0f;
        while (t > 0.0f) {
            t -= Time.deltaTime * FADE_OUT_SPEED;
            fadeOutGroup.alpha = 1.0f - t;
            yield return null;
        }

        AlignWithTransform(location);

        t = 1.0f;

        while (t > 0.0f) {
            t -= Time.deltaTime * FADE_OUT_SPEED;
            // Here alpha is t itself, so it falls from 1 to 0.
            fadeOutGroup.alpha = t;
            yield return null;
        }
    }
}
