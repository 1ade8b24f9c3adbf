/*
 * Tests the components used outside the main level: free movement with mouse look, the
 * input-action player controller, a hover-and-click object, the clickable tile map, the pause
 * menu, a dropdown sample, an inventory tester and the Inventory class. The scene tests reset the
 * host through MainCamera and build only the objects a component needs. They keep those objects
 * inactive until fields are set, so start-up code sees the wiring. The Inventory tests use no
 * scene. They call the class directly and follow its stacking, overflow and tag filter rules
 * through return values and ToString.
 */
using System.Collections.Generic;
using EngineHost;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class OtherScenesTests
{
    /// <summary>
    /// Resets the host, turns off log echo and adds a camera tagged MainCamera so that Camera.main
    /// resolves to it.
    /// </summary>
    static Camera MainCamera(Transform parent = null)
    {
        Host.Reset();
        Host.Echo = false;
        return Host.Add<Camera>(Host.Make("Camera", parent, tag: "MainCamera"));
    }

    [Fact]
    public void MoveDrivesTheBodyUntilACombatEnemyIsTouched()
    {
        MainCamera();
        var player = Host.Make("Player", null, false);
        var body = Host.Add<Rigidbody>(player);
        Host.Box(player, Vector3.one);
        Host.Add<Move>(player);
        var look = Host.Add<CameraMove>(Camera.main.gameObject);
        look.transform.SetParent(player.transform);
        var ui = Host.Make("CombatUI", null, false);
        Host.Add<GameManager>(Host.Make("GameManager"), "m_combatUI", ui);
        var enemy = Host.Make("Enemy", null, true, tag: "CombatEnemy");
        enemy.transform.position = new Vector3(0, 0, 3);
        Host.Box(enemy, Vector3.one);
        player.SetActive(true);
        // Moving the mouse 100 pixels right across two frames turns the camera 20 degrees about y.
        Host.MouseAt(new Vector3(400, 300));
        Host.Frame();
        Host.MouseAt(new Vector3(500, 300));
        Host.Frame();
        Assert.Equal(20f, look.transform.localRotation.eulerAngles.y, 2);

        // W plus D gives a velocity of (10, 0, 10): each axis adds 10 and the sum is not
        // normalised.
        Host.Press(KeyCode.W);
        Host.Press(KeyCode.D);
        Host.Frame();
        Assert.Equal(new Vector3(10, 0, 10), body.velocity);
        // W alone for 12 frames reaches the enemy at z = 3. The touch destroys the enemy, shows
        // the combat UI 5 units in front of the camera and 1.3 lower, and stops the look.
        Host.Release(KeyCode.D);
        Host.Frame(12);
        Assert.Equal(new Vector3(0, 0, 10), body.velocity);
        Assert.True(enemy == null);
        Assert.True(ui.activeSelf);
        Vector3 expected = Camera.main.transform.position + Camera.main.transform.forward * 5 - new Vector3(0, 1.3f, 0);
        Assert.True((expected - ui.transform.position).magnitude < 1e-3f);
        Assert.False(look.canMove);

        // After the touch, neither keys nor mouse move the body or turn the camera.
        Host.Frame();
        Host.Release(KeyCode.W);
        Host.Press(KeyCode.S);
        Host.MouseAt(new Vector3(600, 300));
        Host.Frame(2);
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.Equal(20f, look.transform.localRotation.eulerAngles.y, 2);
    }

    [Fact]
    public void PlayerControllerMovesAndTurnsByItsMoveAction()
    {
        MainCamera();
        var go = Host.Make("Player", null, false);
        // PlayerInput starts on the Player map, and its Move action is wired to the controller's
        // Move method.
        var input = Host.Add<PlayerInput>(go, "m_currentMap", "Player");
        var controller = Host.Add<PlayerController>(go, "m_MoveSpeed", 6f, "m_RotationSpeed", 60f);
        Host.Wire(input, "Player", "Move", controller, nameof(PlayerController.Move));
        go.SetActive(true);
        Host.Frame();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // Forward input at speed 6 reaches z = 3 after 30 frames, so each frame advances 0.1.
        Host.Trigger(input, "Move", new Vector2(0, 1));
        Host.Frame(30);
        Assert.Equal(3f, go.transform.position.z, 3);
        // Sideways input turns instead of moving: 60 frames at 60 degrees per second give 60
        // degrees, and z stays at 3.
        Host.Trigger(input, "Move", new Vector2(1, 0));
        Host.Frame(60);
        Assert.Equal(60f, go.transform.rotation.eulerAngles.y, 1);
        Assert.Equal(3f, go.transform.position.z, 3);
    }

    [Fact]
    public void MouseOverTestLogsWhileHoveredAndGoesOnAClick()
    {
        MainCamera();
        var target = Host.Make("Target", null, false);
        target.transform.position = new Vector3(0, 0, 5);
        Host.Box(target, Vector3.one);
        Host.Add<MouseOverTest>(target);
        target.SetActive(true);
        // Nothing is logged until the pointer is over the target; then one line is logged per
        // frame, and a left click destroys the target.
        Host.Frame(3);
        Assert.Empty(Host.Log);
        Host.PointAt(target.transform.position);
        Host.Frame(3);
        Assert.Equal(new[] { "Kappa", "Kappa", "Kappa" }, Host.Log);
        Host.MouseButton(0);
        Host.Frame();
        Assert.True(target == null);
    }

    /// <summary>
    /// Builds a 1000 by 1000 collider tagged MapDraw, 10 units in front of the camera. It also
    /// builds a 100 by 100 map image with its bottom-left pivot at screen (100, 100) and 4 tiles
    /// per side, so each tile is 25 pixels.
    /// </summary>
    static MapDraw Map()
    {
        var camera = MainCamera();
        var board = Host.Make("Board", tag: "MapDraw");
        board.transform.position = new Vector3(0, 0, 10);
        Host.Box(board, new Vector3(1000, 1000, 1));
        var canvas = Host.Make("Canvas", null, true, ui: true);
        var image = (RectTransform)Host.Make("Map", canvas.transform, false, ui: true).transform;
        image.position = new Vector3(100, 100, 0);
        (image.sizeDelta, image.pivot) = (new Vector2(100, 100), Vector2.zero);
        var tile = Host.Make("Tile", Host.Make("Prefabs", null, false).transform, ui: true);
        var map = Host.Add<MapDraw>(image.gameObject, "m_MapTile", tile, "m_PlayerCamera", camera, "m_parentImageForMap", image,
            "m_MapImage", image, "m_TileMapSize", 4);
        image.gameObject.SetActive(true);
        Host.Frame();
        return map;
    }

    /// <summary>
    /// Clicks a screen point and checks that the newest marker, the last RectTransform under the
    /// map, sits at the expected anchored position.
    /// </summary>
    static void ClickMap(MapDraw map, Vector2 click, Vector2 centre)
    {
        Host.Click(map.gameObject, position: click);
        Host.Frame();
        var markers = map.GetComponentsInChildren<RectTransform>();
        Assert.Equal(centre, markers[markers.Length - 1].anchoredPosition);
    }

    [Fact]
    public void AMapClickMarksTheCentreOfTheClickedTile()
    {
        var map = Map();
        // (110, 180) is 10 right of and 20 below the top of the image, which is tile (0, 0) with
        // centre (12, -12). (50, 150) lies left of the image yet lands in column 0; being 50 from
        // the top, it falls in row 2 with centre (12, -62).
        ClickMap(map, new Vector2(110, 180), new Vector2(12, -12));
        ClickMap(map, new Vector2(50, 150), new Vector2(12, -62));
        Assert.True(map.GetTileByTileCoords(0, 0).m_drew);
        Assert.True(map.GetTileByTileCoords(0, 2).m_drew);
        Assert.False(map.GetTileByTileCoords(2, 0).m_drew);
    }

    [Fact]
    public void AMapClickOnTheBottomRowOrRightEdgeLandsInTheEdgeTiles()
    {
        var map = Map();
        // (110, 100) is on the bottom edge, 100 from the top, and maps to row 3 rather than
        // outside the grid. (200, 180) on the right edge maps to column 3, and the centres fall at
        // 87, which is 3 × 25 + 12.
        ClickMap(map, new Vector2(110, 100), new Vector2(12, -87));
        ClickMap(map, new Vector2(200, 180), new Vector2(87, -12));
        Assert.True(map.GetTileByTileCoords(0, 3).m_drew && map.GetTileByTileCoords(3, 0).m_drew);
        var corner = map.GetTileByTileCoords(0, 0);
        Assert.False(corner.m_drew);
        // The untouched tile (0, 0) is not drawn and holds 625 pixels, 25 by 25.
        Assert.Equal(625, corner.m_Pixels.Count);
    }

    [Fact]
    public void MapLookUpsAgreeAndGiveDefaultsOutsideTheGrid()
    {
        var map = Map();
        // Pixel (62, 37) lies in column 2 and row 1, since 62 / 25 and 37 / 25 round down to 2 and
        // 1; it is that tile's centre, 2 × 25 + 12 and 1 × 25 + 12.
        var tile = map.GetTileByPixelCoords(62, 37);
        Assert.Equal(new Vector2Int(2, 1), tile.m_tileCoords);
        tile.m_drew = true;
        // The changed tile is written back, and (1, 2) stays undrawn, which shows x and y are not
        // swapped.
        map.SetTileByTileCoords(tile.m_tileCoords, tile);
        Assert.True(map.GetTileByTileCoords(2, 1).m_drew);
        Assert.False(map.GetTileByTileCoords(1, 2).m_drew);
        Assert.Equal(new Vector2Int(62, 37), map.GetCenterByTile(2, 1));
        // (60, 40) falls in the same tile, so the centre lookups by tile and by pixel agree.
        Assert.Equal(map.GetCenterByTile(2, 1), map.GetCenterByPixel(60, 40));

        // Outside the grid the centre lookup returns (0, 0), and tile lookups return a tile marked
        // drawn with no pixels.
        Assert.Equal(Vector2Int.zero, map.GetCenterByPixel(400, 40));
        Assert.True(map.GetTileByPixelCoords(400, 40).m_drew);
        var outside = map.GetTileByTileCoords(4, 0);
        Assert.True(outside.m_drew && outside.m_Pixels.Count == 0);
    }

    [Fact]
    public void MenuTogglesPauseSwapsScreensQuitsAndLoadsLevels()
    {
        MainCamera();
        var pause = Host.Make("PauseMenu", null, false);
        var pauseScreen = Host.Make("PauseScreen", pause.transform);
        var controls = Host.Make("ControlsScreen", pause.transform, false);
        // The pause menu starts hidden and Escape opens it. The controls button swaps screens, and
        // calling its handler again swaps them back. Escape has to be released and pressed again
        // to close the menu.
        var menu = Host.Add<MenuManager>(Host.Make("Menu"), "PauseMenu", pause, "PauseScreen", pauseScreen, "ControlsScreen", controls);
        var button = Host.Add<Button>(Host.Make("ControlsButton", pauseScreen.transform, ui: true));
        Host.Listen(button.onClick, menu, nameof(MenuManager.OnclickControlsScreenButton));
        Host.Frame();
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.True(pause.activeSelf);
        Host.Click(button.gameObject);
        Assert.Equal((false, true), (pauseScreen.activeSelf, controls.activeSelf));
        menu.OnclickControlsScreenButton();
        Assert.Equal((true, false), (pauseScreen.activeSelf, controls.activeSelf));
        Host.Release(KeyCode.Escape);
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.False(pause.activeSelf);

        // Scene loads by name and by index are recorded in order, and ExitGame requests quit.
        menu.LoadLevel("Dungeon");
        Host.Frame();
        menu.LoadLevel(1);
        Host.Frame();
        Assert.Equal(new object[] { "Dungeon", 1 }, Host.ScenesLoaded);
        menu.ExitGame();
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrTheError()
    {
        MainCamera();
        var go = Host.Make("Sample", null, false);
        // Two TMP_Dropdown components share one object. A value of -1 on the one with a
        // placeholder counts as no selection.
        var (text, plain, placeholder) = (Host.Add<TextMeshProUGUI>(go), Host.Add<TMP_Dropdown>(go), Host.Add<TMP_Dropdown>(go));
        var sample = Host.Add<DropdownSample>(go, "text", text, "dropdownWithoutPlaceholder", plain, "dropdownWithPlaceholder", placeholder);
        Host.Listen(Host.Add<Button>(go).onClick, sample, nameof(DropdownSample.OnButtonClick));
        go.SetActive(true);
        (plain.value, placeholder.value) = (1, 2);
        Host.Click(go);
        Assert.Equal("Selected values:\n1 - 2", text.text);
        placeholder.value = -1;
        Host.Click(go);
        Assert.Equal("Error: Please make a selection", text.text);
    }

    /// <summary>
    /// Makes an Item asset with the given name and tags.
    /// </summary>
    static Item Rat(string name, params string[] tags) => Host.Asset<Item>(name, "tags", new List<string>(tags));

    [Fact]
    public void InventoryTesterLogsThePrintedForm()
    {
        MainCamera();
        // Its start-up logs two inventory printouts and then a count of what remains.
        Host.Add<InventoryTester>(Host.Make("Tester"), "deadRat", Rat("Dead rat"), "aliveRat", Rat("Alive rat"));
        Host.Frame();
        Assert.Equal(new[] { "{{Dead rat, 4}, {Alive rat, 3}}", "{{Alive rat, 3}, EmptySlot}", "1 remaining" }, Host.Log);
    }

    [Fact]
    public void InventoryStacksFillsAndRemovesAcrossSlots()
    {
        var (rat, bone) = (Rat("Rat"), Rat("Bone"));
        // The traces show the first argument caps a stack at 5, the second gives 3 slots and the
        // third lets one item fill several slots: 3 then 4 rats become stacks of 5 and 2.
        var inv = new Inventory(5, 3, true);
        Assert.Equal(0, inv.AddItem(rat, 3));
        Assert.Equal(0, inv.AddItem(rat, 4));
        Assert.Equal("{{Rat, 5}, {Rat, 2}, EmptySlot}", inv.ToString());
        // 7 bones with one empty slot keep 5 and return 2; then 5 rats top the 2-stack up to 5 and
        // return 2.
        Assert.Equal(2, inv.AddItem(bone, 7));
        Assert.Equal(2, inv.AddItem(rat, 5));
        Assert.True(inv.CheckItem(rat, 10) && !inv.CheckItem(rat, 11));
        // Removing 4 rats from stacks of 5 and 5 takes from the later stack, leaving 5 and 1.
        Assert.Equal(0, inv.RemoveItem(rat, 4));
        Assert.Equal("{{Rat, 5}, {Rat, 1}, {Bone, 5}}", inv.ToString());
        // Asking for 8 of 6 rats empties both stacks and returns the shortfall of 2, and the bone
        // stack moves to the first slot.
        Assert.Equal(2, inv.RemoveItem(rat, 8));
        Assert.Equal("{{Bone, 5}, EmptySlot, EmptySlot}", inv.ToString());

        // When one item may not fill several slots, 8 rats keep 5 and return 3. After 2 are
        // removed, adding 4 fills back to 5 and returns 2.
        var single = new Inventory(5, 3, false);
        Assert.Equal(3, single.AddItem(rat, 8));
        single.RemoveItem(rat, 2);
        Assert.Equal(2, single.AddItem(rat, 4));
        Assert.Equal("{{Rat, 5}, EmptySlot, EmptySlot}", single.ToString());
    }

    [Fact]
    public void ANonRepeatingInventoryReturnsWhatItsFullSlotCannotTake()
    {
        var rat = Rat("Rat");
        var single = new Inventory(4, 3, false);
        // With a cap of 4, 2 rats fit, 3 more leave 1 over, and 1 more comes back because the only
        // rat slot is full.
        Assert.Equal((0, 1, 1), (single.AddItem(rat, 2), single.AddItem(rat, 3), single.AddItem(rat, 1)));
        Assert.Equal("{{Rat, 4}, EmptySlot, EmptySlot}", single.ToString());
    }

    [Fact]
    public void InventoryFiltersNeedEveryTagInAndRefuseAnyTagOut()
    {
        var (ammo, usable, both) = (Rat("Ammo", "ammo"), Rat("Usable", "usable"), Rat("Both", "usable", "ammo"));
        // FilterIn takes an item only if it has every listed tag, so "Ammo" and "Usable" come back
        // and "Both" is taken. FilterOut refuses any item that has a listed tag.
        var filterIn = new Inventory(5, 3, true, Inventory.FilterMode.FilterIn, new List<string> { "usable", "ammo" });
        Assert.Equal((1, 1, 0), (filterIn.AddItem(ammo), filterIn.AddItem(usable), filterIn.AddItem(both)));
        var filterOut = new Inventory(5, 3, true, Inventory.FilterMode.FilterOut, new List<string> { "ammo" });
        Assert.Equal((1, 0, 1), (filterOut.AddItem(ammo), filterOut.AddItem(usable), filterOut.AddItem(both)));
    }
}
