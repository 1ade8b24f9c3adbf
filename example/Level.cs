using System.Collections.Generic;
using EngineHost;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the level's scene would hold, wired as the inspector would: the player with
/// its combat side and HUDs, the items and skills, the world and one enemy prefab.
/// </summary>
public class Level
{
    public Controller Controller;
    public PlayerInput Input;
    public CombatPlayer CombatPlayer;
    public BodyPart Core, Head, Arm;
    public StateMachine CombatUI, HUD;
    public GameObject Aiming, InventoryState, WaitingState, ReloadingState, PartsDisplay, OverworldInventory;
    public InventoryRenderer PouchRenderer, AmmoRenderer;
    /// <summary>
    /// Indexed by m_invID: 0 Inventory, 1 AmmoBelt, 2 Pouch, as the loop in BuildPlayer names them;
    /// Program reads entry 0.
    /// </summary>
    public OW_InventoryRenderer[] OverworldRenderers = new OW_InventoryRenderer[3];
    public RectTransform Slider, Marker, TurnArrow;
    public UsableItem Dart, Buckshot, RatBomb;
    public Skill Bite;
    public Interactable Key, Door, Pickup, ItemDrop;
    public GameObject Wall, Prefabs;
    public TriggerCombat Trigger;
    public CombatEnemy Rat;
    public TextMeshProUGUI TurnLabel;

    /// <summary>
    /// A skill with no costs and exactly one action; every call here passes a hitChance between 0.5
    /// and 0.9.
    /// </summary>
    public static Skill MakeSkill(string name, PossibleTarget target, Effect effect, int intensity, float hitChance) =>
        Host.Asset<Skill>(name, "costs", new List<Cost>(), "actions", new List<Action>
        {
            new Action { possibleTarget = target, effect = effect, intensity = intensity, hitChance = hitChance },
        });

    /// <summary>
    /// The display name repeats the asset name and the description stays empty; the tags go into a
    /// new list, so Dart gets usable and ammo.
    /// </summary>
    public static UsableItem MakeItem(string name, Skill skill, params string[] tags) =>
        Host.Asset<UsableItem>(name, "displayName", name, "description", "", "tags", new List<string>(tags), "associatedSkill", skill);

    /// <summary>
    /// Starts full: Health(12) gives 12 of 12.
    /// </summary>
    public static Stats Health(int health) => new Stats { maxHealth = health, currHealth = health };

    public static GameObject UI(string name, Transform parent, bool active = true) => Host.Make(name, parent, active, ui: true);

    /// <summary>A body part with its sprite, selectable look and box, as the enemy prefab holds them.</summary>
    public static BodyPart Part(string name, Transform parent, Vector3 localPosition, bool critical, int health, params Skill[] skills)
    {
        // Created inactive and switched on only after every component is filled in, so Awake and
        // OnEnable run with the fields already set.
        var go = Host.Make(name, parent, false);
        go.transform.localPosition = localPosition;
        var part = Host.Add<BodyPart>(go, "isCritical", critical, "stats", Health(health), "skills", new List<Skill>(skills));
        Host.Add<SpriteRenderer>(go, "material", new Material { name = "Regular" });
        Host.Add<Selectable>(go, "m_selectedMaterial", new Material { name = "Selected" });
        Host.Box(go, Vector3.one * 0.6f);
        go.SetActive(true);
        return part;
    }

    /// <summary>
    /// Moves the pointer, then runs one frame so the game reads the new position.
    /// </summary>
    public static void Aim(Transform target)
    {
        Host.PointAt(target.position);
        Host.Frame();
    }

    /// <summary>
    /// Fire is wired only on the Combat action map, so this reaches Aiming.OnFire only while that
    /// map is current.
    /// </summary>
    public static void Fire(Level level, Transform target)
    {
        Aim(target);
        Host.Trigger(level.Input, "Fire");
        Host.Frame();
    }

    /// <summary>Holds a key for one frame, then lets the move finish.</summary>
    public static void Step(KeyCode key)
    {
        Host.Press(key);
        Host.Frame();
        Host.Release(key);
        Host.Frame(100);
    }

    /// <summary>Puts the mouse on an object and presses E, or clicks the left button.</summary>
    public static void Use(Component target, bool click = false)
    {
        Host.PointAt(target.transform.position);
        if (click) { Host.MouseButton(0); }
        else { Host.Press(KeyCode.E); }
        Host.Frame();
        Host.Release(KeyCode.E);
        Host.Frame();
    }

    public static Level Build()
    {
        var l = new Level();
        Host.SetScreen(800, 600);
        // One second per turn; Program waits 1.5 seconds after each round.
        Host.Add<CombatManager>(Host.Make("CombatManager"), "m_turnTime", 1f);

        // Prefabs stays inactive, so nothing under it runs Awake or OnEnable and searches over
        // active objects skip it; a SetActive(true) below only sets a prefab's own flag, which its
        // copies keep.
        l.Prefabs = Host.Make("Prefabs", null, false);
        // Dart and Buckshot carry the ammo tag; the rat bomb is only usable.
        l.Dart = MakeItem("Dart", MakeSkill("Dart throw", PossibleTarget.BodyPart, Effect.Damage, 5, 0.9f), "usable", "ammo");
        l.Buckshot = MakeItem("Buckshot", MakeSkill("Spread", PossibleTarget.WholeSide, Effect.Damage, 2, 0.8f), "usable", "ammo");
        l.RatBomb = MakeItem("Rat bomb", MakeSkill("Boom", PossibleTarget.CombatEntity, Effect.Damage, 4, 0.9f), "usable");
        l.Bite = MakeSkill("Bite", PossibleTarget.BodyPart, Effect.Damage, 3, 0.6f);

        // The enemy prefab: a critical body with a critical head, each with a skill.
        var rat = Host.Make("Rat", l.Prefabs.transform, false);
        // The UI marker point sits 1.6 above the rat, over the head part at 1.
        var marker = Host.Make("Marker", rat.transform);
        marker.transform.localPosition = new Vector3(0, 1.6f, 0);
        l.Rat = Host.Add<CombatEnemy>(rat, "m_ai", ScriptableObject.CreateInstance<RandomCAI>(), "m_uiMarkerPoint", marker.transform,
            "m_needsAllCriticals", false);
        var body = Part("Body", rat.transform, Vector3.zero, true, 12, l.Bite);
        // The head is a child of the body, so a depth-first search lists it last; Program fires at
        // that last part.
        Part("Head", body.transform, new Vector3(0, 1, 0), true, 10, MakeSkill("Screech", PossibleTarget.BodyPart, Effect.Damage, 1, 0.5f));
        rat.SetActive(true);

        // A dropped item, as InvItem spawns it.
        var drop = Host.Make("ItemDrop", l.Prefabs.transform, false, tag: "Interactable");
        var sprite = Host.Make("Sprite", drop.transform);
        Host.Add<SpriteRenderer>(sprite);
        l.ItemDrop = Host.Add<Interactable>(drop, "interactableType", Interactable.InteractableType.Item);
        Host.Add<UpAndDown>(drop, "m_toAnimate", sprite.transform);
        Host.Box(drop, Vector3.one * 0.5f);
        drop.SetActive(true);

        // BuildPlayer needs ItemDrop for the InvItem slot and BuildWorld needs Rat and Dart, so
        // both run after the prefabs are made.
        BuildPlayer(l);
        BuildWorld(l);
        return l;
    }

    static void BuildPlayer(Level l)
    {
        // The player stays inactive until the end of this method, so nothing under it wakes before
        // every field is wired.
        var player = Host.Make("Player", null, false, tag: "Player");
        var cameraObject = Host.Make("Camera", null, false, tag: "MainCamera");
        var camera = Host.Add<Camera>(cameraObject);
        l.Controller = Host.Add<Controller>(player, "playerCamera", camera, "m_inventorySlotCount", 4, "m_inventorySlotSize", 10);
        // Starts on the Exploring map; Program prints the map after the trigger and expects
        // Exploring again at the end.
        l.Input = Host.Add<PlayerInput>(player, "m_currentMap", "Exploring");
        Host.Box(player, Vector3.one * 0.8f);

        // The combat side: a critical core and head, an arm, the pouch and the ammo belt.
        var cp = Host.Make("CombatPlayer", player.transform, false);
        l.Core = Host.Add<BodyPart>(Host.Make("Core", cp.transform, false), "isCritical", true, "stats", Health(30));
        l.Head = Host.Add<BodyPart>(Host.Make("Head", l.Core.transform, false), "isCritical", true, "stats", Health(20));
        l.Arm = Host.Add<BodyPart>(Host.Make("Arm", l.Core.transform, false), "stats", Health(10));
        foreach (var part in new[] { l.Head, l.Arm, l.Core }) { part.gameObject.SetActive(true); }

        var ui = UI("CombatUI", cp.transform);
        l.Aiming = UI("Aiming", ui.transform);
        l.InventoryState = UI("InventoryState", ui.transform);
        l.WaitingState = UI("WaitingState", ui.transform);
        l.ReloadingState = UI("ReloadingState", ui.transform);
        l.CombatUI = Host.Add<StateMachine>(ui, "m_defaultState", l.Aiming);

        // The pouch has 3 slots and the ammo belt 2 of size 10; SelectedItem starts as the dart.
        l.CombatPlayer = Host.Add<CombatPlayer>(cp, "controller", l.Controller, "pouchSlots", 3, "ammoSize", 10, "ammoSlots", 2,
            "testRatBomb", l.RatBomb, "m_UIStateMachine", l.CombatUI, "m_reloadState", l.ReloadingState, "m_buckShot", l.Buckshot,
            "SelectedItem", l.Dart);
        cp.SetActive(true);

        // Aiming, with the parts display whose buttons aim the selected item at the player's own parts.
        var selected = UI("Selected", l.Aiming.transform);
        Host.Add<TextMeshProUGUI>(selected);
        var selectedDisplay = Host.Add<SlotRenderer>(selected, "m_itemName", selected.GetComponent<TextMeshProUGUI>());
        Host.Add<Aiming>(l.Aiming, "m_player", l.CombatPlayer, "m_stateMachine", l.CombatUI, "m_inventoryState", l.InventoryState,
            "m_selectedDisplay", selectedDisplay);
        l.PartsDisplay = UI("PartsDisplay", l.Aiming.transform);
        foreach (var part in new[] { l.Core, l.Head, l.Arm })
        {
            // One button per part, named after it, such as CoreButton, each with its own health
            // bar slider.
            var button = UI(part.name + "Button", l.PartsDisplay.transform);
            Host.Add<Button>(button);
            Host.Add<BodyPartSelfTargeter>(button, "m_player", l.CombatPlayer, "m_bodyPart", part, "m_healthBar", Host.Add<Slider>(button));
        }

        // The combat inventory: pouch and ammo belt renderers with their slot prefabs.
        var slot = UI("Slot", l.Prefabs.transform);
        var slotRenderer = Host.Add<SlotRenderer>(slot, "m_itemName", Host.Add<TextMeshProUGUI>(slot));
        Host.Listen(Host.Add<Button>(slot).onClick, slotRenderer, nameof(SlotRenderer.OnClick));
        // This empty-slot prefab is shared by the pouch, ammo and overworld renderers.
        var empty = UI("EmptySlot", l.Prefabs.transform);
        l.PouchRenderer = Renderer("Pouch", l, slot, empty, true);
        l.AmmoRenderer = Renderer("Ammo", l, slot, empty, false);
        Host.Add<InventoryState>(l.InventoryState, "m_pouchRenderer", l.PouchRenderer, "m_ammoRenderer", l.AmmoRenderer,
            "m_player", l.CombatPlayer, "m_stateMachine", l.CombatUI);

        // Waiting: the turn arrow, a copy of the parts display and the pooled skill labels.
        l.TurnArrow = (RectTransform)UI("TurnArrow", l.WaitingState.transform).transform;
        var skillDisplay = UI("SkillDisplay", l.Prefabs.transform);
        var miss = UI("Miss", skillDisplay.transform);
        // The skill label sits on the display and the miss label on its child; Program tells a
        // miss by finding more than one active label.
        Host.Add<SkillDisplay>(skillDisplay, "m_skillLabel", Host.Add<TextMeshProUGUI>(skillDisplay), "m_missLabel", Host.Add<TextMeshProUGUI>(miss));
        // Made inactive so the pool has prefab and poolSize before it wakes; it holds 2 displays.
        var pool = Host.Add<ObjectPool>(UI("SkillDisplays", l.WaitingState.transform, false), "prefab", skillDisplay, "poolSize", 2);
        pool.gameObject.SetActive(true);
        Host.Add<WaitingState>(l.WaitingState, "m_stateMachine", l.CombatUI, "m_canvas", (RectTransform)ui.transform,
            "m_turnArrow", l.TurnArrow, "m_partsDisplay", l.PartsDisplay, "m_skillDisplayPool", pool, "m_skillDisplayDuration", 0.5f);

        // Reloading: a slider 200 wide with its sweet-spot marker and the two notifiers.
        l.Slider = (RectTransform)UI("Slider", l.ReloadingState.transform).transform;
        l.Slider.sizeDelta = new Vector2(200, 20);
        l.Slider.anchoredPosition = new Vector2(100, 10);
        l.Marker = (RectTransform)UI("Marker", l.ReloadingState.transform).transform;
        Host.Add<ReloadingState>(l.ReloadingState, "m_sweetSpot", 0.5f, "m_leeway", 0.1f, "m_windupTime", 0.25f, "m_0to1Time", 2f,
            "m_cooldownTime", 0.25f, "m_stateMachine", l.CombatUI, "m_slider", Host.Add<Slider>(l.Slider.gameObject),
            "m_marker", Host.Add<Image>(l.Marker.gameObject), "m_successNotifier", (RectTransform)UI("Success", l.ReloadingState.transform).transform,
            "m_failureNotifier", (RectTransform)UI("Failure", l.ReloadingState.transform).transform);

        // The exploring HUD, under the player so that InvItem finds the Controller.
        var hud = UI("HUD", player.transform);
        var hudState = UI("HUDState", hud.transform);
        l.OverworldInventory = UI("OverworldInventory", hud.transform);
        l.HUD = Host.Add<StateMachine>(hud, "m_defaultState", hudState);
        Host.Add<HUDState>(hudState, "m_stateMachine", l.HUD, "m_inventoryState", l.OverworldInventory);
        var invSlot = UI("InvSlot", l.Prefabs.transform);
        Host.Add<SlotRenderer>(invSlot, "m_itemName", Host.Add<TextMeshProUGUI>(invSlot));
        // The slot spawns ItemDrop, which is why this runs after Build has made it.
        Host.Add<InvItem>(invSlot, "m_itemDropPrefab", l.ItemDrop.gameObject);
        for (int id = 0; id < 3; id++)
        {
            var go = UI(new[] { "Inventory", "AmmoBelt", "Pouch" }[id], l.OverworldInventory.transform);
            Host.Add<LayoutGroup>(go);
            l.OverworldRenderers[id] = Host.Add<OW_InventoryRenderer>(go, "m_slotPrefab", invSlot, "m_emptySlotPrefab", empty,
                "m_owPlayer", l.Controller, "m_combatPlayer", l.CombatPlayer, "m_inventoryRenderingRoot", l.OverworldInventory, "m_invID", id);
        }

        // Inventory is wired on Exploring and the combat actions on Combat, so each works only
        // while its own map is current.
        Host.Wire(l.Input, "Exploring", "Inventory", hudState.GetComponent<HUDState>(), nameof(HUDState.OnInventory));
        Host.Wire(l.Input, "Combat", "Fire", l.Aiming.GetComponent<Aiming>(), nameof(global::Aiming.OnFire));
        Host.Wire(l.Input, "Combat", "Pouch", l.Aiming.GetComponent<Aiming>(), nameof(global::Aiming.OnPouch));
        Host.Wire(l.Input, "Combat", "Reload", l.ReloadingState.GetComponent<ReloadingState>(), nameof(global::ReloadingState.OnReload));

        // Player first, camera second: Awake and OnEnable run now for everything under the player,
        // with all fields set.
        player.SetActive(true);
        cameraObject.SetActive(true);
    }

    /// <summary>
    /// Both renderers share the slot prefabs; only m_isPouch tells them apart.
    /// </summary>
    static InventoryRenderer Renderer(string name, Level l, GameObject slot, GameObject empty, bool isPouch)
    {
        var go = UI(name, l.InventoryState.transform);
        Host.Add<LayoutGroup>(go);
        return Host.Add<InventoryRenderer>(go, "slotPrefab", slot, "emptySlotPrefab", empty, "m_player", l.CombatPlayer, "m_isPouch", isPouch);
    }

    /// <summary>A key ahead, an item to the left, a door to the right, a wall behind, the fight two steps on.</summary>
    static void BuildWorld(Level l)
    {
        // The key id must equal the door's requiredKeyID; both are red.
        l.Key = Thing("Key", new Vector3(0, 0, 2), Interactable.InteractableType.Key, "keyID", "red");
        l.Pickup = Thing("Pickup", new Vector3(-1, 0, 1), Interactable.InteractableType.Item, "item", l.Dart, "amount", 15);
        l.Door = Thing("Door", new Vector3(1, 0, 1), Interactable.InteractableType.Door, "requiredKeyID", "red");
        l.Wall = Host.Make("Wall");
        l.Wall.transform.position = new Vector3(0, 0, -1);
        Host.Box(l.Wall, Vector3.one);

        var trigger = Host.Make("CombatTrigger", null, false);
        trigger.transform.position = new Vector3(0, 0, 3);
        Host.Box(trigger, Vector3.one, true);
        // The encounter lists the rat under Prefabs, not a copy in the scene.
        l.Trigger = Host.Add<TriggerCombat>(trigger, "encounter", new List<CombatEntity> { l.Rat });
        trigger.SetActive(true);

        var combatHud = UI("CombatHUD", null);
        l.TurnLabel = Host.Add<TextMeshProUGUI>(combatHud);
        Host.Add<TurnLabelUpdater>(combatHud);
        var stunMarker = UI("StunMarker", l.Prefabs.transform);
        // Same order as the skill display pool: filled in while inactive, then switched on.
        var stunPool = Host.Add<ObjectPool>(UI("StunMarkers", combatHud.transform, false), "prefab", stunMarker, "poolSize", 2);
        stunPool.gameObject.SetActive(true);
        Host.Add<StatusEffectDisplay>(combatHud, "m_stunDisplayPool", stunPool);
    }

    /// <summary>
    /// fields are name and value pairs, set after interactableType and before the object is
    /// switched on.
    /// </summary>
    public static Interactable Thing(string name, Vector3 position, Interactable.InteractableType type, params object[] fields)
    {
        var go = Host.Make(name, null, false, tag: "Interactable");
        go.transform.position = position;
        Host.Box(go, Vector3.one * 0.5f);
        var interactable = Host.Set(Host.Add<Interactable>(go, "interactableType", type), fields);
        go.SetActive(true);
        return interactable;
    }
}
