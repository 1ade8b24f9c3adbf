/*
 * Loads the example level in a reset host, starts fights and reaches into combat entities and the
 * inventory UI for the tests. Parallel runs are off for the whole assembly, since every test
 * drives the one static Host and CombatManager.Instance.
 */
using System.Collections.Generic;
using System.Linq;
using EngineHost;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Scene helpers shared by the tests: the example's level, driven as the host drives it.</summary>
public static class Play
{
    public static CombatManager Manager => CombatManager.Instance;

    public static Level Load(System.Action<Level> beforeStart = null)
    {
        Host.Reset();
        Host.Echo = false;
        // A fixed seed makes UnityEngine.Random give the same results on every run.
        UnityEngine.Random.InitState(3);
        var level = Level.Build();
        // Runs after the level is built but before its first frame, so changes are in place for
        // start-up code.
        beforeStart?.Invoke(level);
        Host.Frame();
        return level;
    }

    /// <summary>Starts a fight on load, as TestCombatStarter does, and lets the combat UI settle.</summary>
    public static Level Fight(int enemies = 1, Level level = null, CombatEntity prefab = null)
    {
        level ??= Load();
        // Lists the prefab, or the level's rat when none is given, once per enemy.
        var encounter = Enumerable.Repeat(prefab ?? level.Rat, enemies).ToList();
        Host.Add<TestCombatStarter>(Host.Make("Starter"), "encounter", encounter);
        Host.Frame(3);
        return level;
    }

    public static BodyPart Part(CombatEntity entity, string name) =>
        entity.GetComponentsInChildren<BodyPart>().First(p => p.name == name);

    public static Transform Head(int enemy = 0) => Part(Manager.Enemies[enemy], "Head").transform;

    public static void Sure(params Skill[] skills)
    {
        // Sets every action's hit chance to 1.
        foreach (var action in skills.SelectMany(s => s.actions)) { action.hitChance = 1f; }
    }

    public static void Weaken(CombatEntity entity)
    {
        // Gives every body part the stats Level.Health(1) returns.
        foreach (var part in entity.GetComponentsInChildren<BodyPart>()) { Host.Set(part, "stats", Level.Health(1)); }
    }

    public static void UntilPlayerTurn(Level level)
    {
        // Runs frames until the turn label reads -1, capped at 600, then runs one more.
        for (int i = 0; i < 600 && level.TurnLabel.text != "-1"; i++) { Host.Frame(); }
        Host.Frame();
    }

    public static List<SlotRenderer> Slots(Component renderer) => renderer.GetComponentsInChildren<SlotRenderer>().ToList();

    public static string Text(Component c) => c.GetComponent<TextMeshProUGUI>().text;
}
