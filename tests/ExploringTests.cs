/*
 * Drives the exploring part of the example level from start to finish. Each test builds a fresh
 * level with Play.Load, feeds keys, clicks and frames through Host, then checks transforms, log
 * lines, inventories and the active input action map. The tests keep no state between them. They
 * rely on Play.Load resetting the host and seeding Random, so the same positions and timings come
 * back on every run. Here Level.Step moves the player by one key, Level.Use interacts with an
 * object and Level.Thing spawns an interactable with set fields.
 */
using System.Linq;
using EngineHost;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ExploringTests
{
    /// <summary>
    /// Compares vectors within 1e-3 so that float drift from rotation and frame-based movement does
    /// not fail the check; the message prints both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

    [Fact]
    public void ControllerStepsAndTurnsOneMoveAtATime()
    {
        var l = Play.Load();
        var player = l.Controller.transform;
        // Switches off the combat trigger so that walking cannot start a fight during the movement
        // checks.
        l.Trigger.gameObject.SetActive(false);
        // Stepping back into a wall leaves the player at the origin and logs the obstacle's name.
        Level.Step(KeyCode.S);
        Near(Vector3.zero, player.position);
        Assert.Contains("Obstáculo detectado: Wall", Host.Log);

        // W and D are pressed on consecutive frames and then released. After 100 frames the player
        // is one cell forward and has not turned, so the second key is ignored while the first
        // move runs.
        Host.Press(KeyCode.W);
        Host.Frame();
        Host.Press(KeyCode.D);
        Host.Frame();
        Host.Release(KeyCode.W);
        Host.Release(KeyCode.D);
        Host.Frame(100);
        Near(new Vector3(0, 0, 1), player.position);
        Near(Vector3.forward, player.forward);
        // The camera ends at the player's position.
        Near(player.position, Camera.main.transform.position);

        // The key object lies ahead, so this step is blocked and the player stays at z = 1.
        Level.Step(KeyCode.W);
        Near(new Vector3(0, 0, 1), player.position);
        // Once the key is tagged Enemy it no longer blocks, and the next step reaches z = 2.
        l.Key.tag = "Enemy";
        Level.Step(KeyCode.W);
        Near(new Vector3(0, 0, 2), player.position);
        Level.Step(KeyCode.D);
        Near(Vector3.right, player.forward);
        Near(Vector3.right, Camera.main.transform.forward);

        // The Inventory action toggles the overworld inventory panel on and then off.
        Host.Trigger(l.Input, "Inventory");
        Assert.True(l.OverworldInventory.activeInHierarchy);
        Host.Trigger(l.Input, "Inventory");
        Assert.False(l.OverworldInventory.activeInHierarchy);
    }

    [Fact]
    public void InteractablesGiveKeysOpenLocksAndPickItems()
    {
        var l = Play.Load();
        // The door and the pickup sit left and right at z = 2.5, with the chest and a second key
        // placed above them.
        l.Door.transform.position = new Vector3(0.6f, 0, 2.5f);
        l.Pickup.transform.position = new Vector3(-0.6f, 0, 2.5f);
        // Level.Thing takes field name and value pairs after the type: the chest requires key
        // "blue" and the twin key carries "red".
        var chest = Level.Thing("Chest", new Vector3(0.6f, 0.6f, 2.5f), Interactable.InteractableType.Chest, "requiredKeyID", "blue");
        var twin = Level.Thing("Twin", new Vector3(-0.6f, 0.6f, 2.5f), Interactable.InteractableType.Key, "keyID", "red");
        // Without a key, using the door only logs a refusal.
        Level.Use(l.Door);
        Assert.Contains("Necesitas la llave correcta para abrir esta puerta.", Host.Log);
        // Both keys are used, the first by a click. Afterward the red key is held, its pickup line
        // appears exactly once and the twin object is destroyed.
        Level.Use(l.Key, click: true);
        Level.Use(twin);
        Assert.True(l.Controller.HasKey("red"));
        Assert.Single(Host.Log, "Llave red recogida.");
        Assert.True(twin == null);
        // With red in hand the door opens, but the chest still refuses because it wants blue.
        Level.Use(l.Door);
        Assert.Contains("Door ha sido abierto.", Host.Log);
        Level.Use(chest);
        Assert.Contains("Necesitas la llave correcta para abrir este cofre.", Host.Log);

        // Only 10 darts go into the inventory, and the remaining 5 stay on the pickup.
        Level.Use(l.Pickup);
        Assert.Equal("{{Dart, 10}, EmptySlot, EmptySlot, EmptySlot}", l.Controller.Inventory.ToString());
        Assert.Equal(5, l.Pickup.amount);
        // A second use with no room leaves the pickup and its 5 darts in place.
        Level.Use(l.Pickup);
        Assert.True(l.Pickup != null && l.Pickup.amount == 5);
        // Once the 10 darts are removed, the last 5 fit and the pickup object is destroyed.
        l.Controller.Inventory.RemoveItem(l.Dart, 10);
        Level.Use(l.Pickup);
        Assert.True(l.Pickup == null);
    }

    /// <summary>
    /// Clicks the first slot in the chosen overworld renderer that shows the item, then runs a
    /// frame so the UI updates. First throws if no slot holds the item.
    /// </summary>
    static void ClickSlot(Level l, int renderer, Item item, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
    {
        Host.Click(Play.Slots(l.OverworldRenderers[renderer]).First(s => s.CurrentSlot.item == item).gameObject, button);
        Host.Frame();
    }

    [Fact]
    public void InvItemMovesUsableItemsAndDropsAStack()
    {
        var l = Play.Load();
        // The clicks below show which renderer shows which container: renderer 0 changes the
        // inventory, 1 the belt and 2 the pouch.
        var (inventory, belt, pouch) = (l.Controller.Inventory, l.CombatPlayer.AmmoBelt, l.CombatPlayer.Pouch);
        // Freeing 6 dart places on the belt means a click on 10 inventory darts moves 6 and leaves
        // 4.
        belt.RemoveItem(l.Dart, 6);
        inventory.AddItem(l.Dart, 10);
        inventory.AddItem(l.RatBomb, 2);
        // Gives darts a sprite so the dropped object's SpriteRenderer can be compared with it.
        l.Dart.sprite = new Sprite();
        Host.Trigger(l.Input, "Inventory");
        Assert.Equal(4, l.OverworldRenderers[0].transform.childCount);

        ClickSlot(l, 0, l.Dart);
        Assert.Equal("{{Dart, 4}, {Rat bomb, 2}, EmptySlot, EmptySlot}", inventory.ToString());
        Assert.Equal("{{Dart, 10}, {Buckshot, 5}}", belt.ToString());
        // A click on the rat bombs moves one: the inventory keeps 1 and the pouch grows to 3
        // slots.
        ClickSlot(l, 0, l.RatBomb);
        Assert.Equal(3, pouch.Slots.Count);
        // Clicking buckshot on the belt moves all 5 into the first empty inventory slot.
        ClickSlot(l, 1, l.Buckshot);
        Assert.Equal("{{Dart, 4}, {Rat bomb, 1}, {Buckshot, 5}, EmptySlot}", inventory.ToString());
        Assert.Equal(new[] { "Dart", "Rat bomb", "Buckshot" }, Play.Slots(l.OverworldRenderers[0]).Select(Play.Text));

        // A right click drops the whole dart stack. A new object with UpAndDown and Interactable
        // holds the 4 darts at (0, 0.5, 2).
        ClickSlot(l, 0, l.Dart, PointerEventData.InputButton.Right);
        Assert.False(inventory.CheckItem(l.Dart));
        var drop = Object.FindObjectOfType<UpAndDown>().GetComponent<Interactable>();
        Assert.Equal((l.Dart, 4), (drop.item, drop.amount));
        Near(new Vector3(0, 0.5f, 2), drop.transform.position);
        var sprite = drop.GetComponentsInChildren<SpriteRenderer>().Single();
        Assert.Equal(l.Dart.sprite, sprite.sprite);
        // After 30 frames the sprite's local y lies between 0.04 and 0.06, and it faces the camera
        // within 1 degree.
        Host.Frame(30);
        Assert.InRange(sprite.transform.localPosition.y, 0.04f, 0.06f);
        Assert.True(Vector3.Angle(sprite.transform.forward, Camera.main.transform.position - sprite.transform.position) < 1f);
    }

    [Fact]
    public void MovesBackFromTheBeltOrPouchLeaveWhatTheInventoryCannotTake()
    {
        var l = Play.Load();
        var (inventory, belt, pouch) = (l.Controller.Inventory, l.CombatPlayer.AmmoBelt, l.CombatPlayer.Pouch);
        // The belt's buckshot afterward shows it held 10 in all: 8 move to bring the inventory
        // stack from 2 to 10, and 2 stay behind.
        inventory.AddItem(l.Buckshot, 2);
        inventory.AddItem(l.RatBomb, 10);
        belt.AddItem(l.Buckshot, 5);
        Host.Trigger(l.Input, "Inventory");
        ClickSlot(l, 1, l.Buckshot);
        // The inventory's rat bomb stack is already at 10, so nothing comes back from the pouch,
        // which keeps 2 slots.
        ClickSlot(l, 2, l.RatBomb);
        Assert.Equal("{{Buckshot, 10}, {Rat bomb, 10}, EmptySlot, EmptySlot}", inventory.ToString());
        Assert.Equal("{{Dart, 10}, {Buckshot, 2}}", belt.ToString());
        Assert.Equal(2, pouch.Slots.Count);
    }

    /// <summary>
    /// Builds a guard while it is inactive, facing the given way, with one patrol point 20 units
    /// along +z and a timeBeforeReturnToWander of 1. It applies the extra field pairs and only then
    /// activates the guard, so start-up code sees every field.
    /// </summary>
    static T Guard<T>(Vector3 at, Vector3 facing, params object[] fields) where T : Component
    {
        var go = Host.Make("Guard", null, false);
        go.transform.position = at;
        go.transform.rotation = Quaternion.LookRotation(facing);
        var point = Host.Make("Point").transform;
        point.position = at + new Vector3(0, 0, 20);
        var ai = Host.Set(Host.Add<T>(go, "patrolPoints", new[] { point }, "timeBeforeReturnToWander", 1f), fields);
        go.SetActive(true);
        return ai;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OverworldEnemiesChaseWhatTheySeeThenGiveUp(bool sineLookAround)
    {
        var l = Play.Load();
        var player = l.Controller.transform;
        player.position = new Vector3(20, 0, 0);
        // Covers both guard components; OverworlAi also needs the player reference.
        var guard = sineLookAround
            ? Guard<OverworlAi>(new Vector3(20, 0, 10), Vector3.back, "player", player).transform
            : Guard<OverwoldAI>(new Vector3(20, 0, 10), Vector3.back).transform;
        // The guard starts at z = 10 facing the player at z = 0, and after 1 second it has closed
        // to about z = 7.
        Host.Seconds(1f);
        Assert.InRange(guard.position.z, 6.9f, 7.1f);
        // With the player moved away it carries on to about z = 4. After about 2.2 more seconds it
        // heads back toward its patrol point at larger z.
        player.position = new Vector3(60, 0, 0);
        Host.Seconds(1f);
        Assert.InRange(guard.position.z, 3.8f, 4.2f);
        Host.Seconds(2.2f);
        float z = guard.position.z;
        Host.Seconds(1f);
        Assert.True(guard.position.z > z + 2f);
        Assert.Equal(53, Host.DrawGizmos().Count);
    }

    [Theory]
    [InlineData("wall")]
    [InlineData("angle")]
    public void OverworldEnemiesDoNotSeeBehindWallsOrOutsideTheirAngle(string blocker)
    {
        var l = Play.Load();
        l.Controller.transform.position = new Vector3(20, 0, 0);
        // A wall tagged Obstacle between guard and player, or a guard facing right so the player
        // is outside its view angle, keeps the guard moving on past z = 10.
        if (blocker == "wall")
        {
            var wall = Host.Make("Rock", null, true, tag: "Obstacle");
            wall.transform.position = new Vector3(20, 0, 5);
            Host.Box(wall, Vector3.one);
        }
        var guard = Guard<OverwoldAI>(new Vector3(20, 0, 10), blocker == "wall" ? Vector3.back : Vector3.right).transform;
        Host.Seconds(1f);
        Assert.True(guard.position.z > 10f);
    }

    [Fact]
    public void TriggerCombatStartsOnceForThePlayerOnly()
    {
        var l = Play.Load();
        var trigger = l.Trigger.transform;
        // The crate's collider sits at the trigger, yet the trigger survives. Only the player's
        // walk switches the map to Combat, removes the trigger and starts a fight with one enemy.
        trigger.position = new Vector3(0, 0, 1);
        var crate = Host.Make("Crate");
        crate.transform.position = new Vector3(0, 0, 1.5f);
        Host.Box(crate, Vector3.one * 0.5f);
        Host.Frame();
        Assert.True(l.Trigger != null);
        Assert.Equal("Exploring", Host.ActionMap(l.Input));
        Host.Press(KeyCode.W);
        Host.Frame(10);
        Assert.Equal("Combat", Host.ActionMap(l.Input));
        Assert.True(l.Trigger == null);
        Assert.Single(Play.Manager.Enemies);
    }

    [Fact]
    public void EndLevelLoadsTheFirstScene()
    {
        var l = Play.Load();
        // An inactive end zone with a trigger box one cell ahead. Stepping into it loads scene 0,
        // and the player controller is destroyed with the old scene.
        var end = Host.Make("End", null, false);
        end.transform.position = new Vector3(0, 0, 1);
        Host.Box(end, Vector3.one, true);
        Host.Add<EndLevel>(end);
        end.SetActive(true);
        Level.Step(KeyCode.W);
        Assert.Equal(new object[] { 0 }, Host.ScenesLoaded);
        Assert.True(l.Controller == null);
    }
}
