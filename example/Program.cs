using System;
using System.Linq;
using EngineHost;
using TMPro;
using UnityEngine;

// The start: plays the engine's part for one level. It builds the scene, steps frames and feeds
// input; the game's own Debug.Log lines are printed as they come, and each step adds a "> " line.
UnityEngine.Random.InitState(7);
var level = Level.Build();
Host.Frame();

// The wall sits one unit behind the start, so this step should leave the player in place.
Step(KeyCode.S, () => "tried to step back into the wall");
Step(KeyCode.W, () => "stepped forward to " + level.Controller.transform.position);
Use(level.Key, "picked up the key");
Step(KeyCode.A, () => "turned left");
Use(level.Pickup, "picked up the darts");
Step(KeyCode.D, () => "turned right");
Step(KeyCode.D, () => "turned right");
Use(level.Door, "opened the door");
Step(KeyCode.A, () => "turned left");
Step(KeyCode.W, () => "stepped forward to " + level.Controller.transform.position);
Step(KeyCode.W, () => "walked into the trigger; action map " + Host.ActionMap(level.Input));

Host.Frame(2);
var manager = CombatManager.Instance;
Say("the fight starts: " + manager.Enemies.Count + " enemy, turn label '" + level.TurnLabel.text + "', aiming shown: " + level.Aiming.activeInHierarchy);
// At most 20 rounds, ending early once no enemy is left.
for (int round = 1; round <= 20 && manager.Enemies.Count > 0; round++)
{
    // Waits up to 300 frames for the player's turn to show the aiming UI.
    for (int i = 0; i < 300 && !level.Aiming.activeInHierarchy; i++) { Host.Frame(); }
    var part = manager.Enemies[0].GetComponentsInChildren<BodyPart>().Last();
    Host.Frame();
    Level.Fire(level, part.transform);
    Say($"round {round}: fired a dart at the {part.name}, now {part.ThisStats.currHealth}/{part.ThisStats.maxHealth}");
    if (manager.Enemies.Count == 0) { break; }
    var shown = level.WaitingState.GetComponentsInChildren<SkillDisplay>().LastOrDefault();
    if (shown != null)
    {
        // Inactive objects are skipped, so a second label means the miss label is showing.
        bool missed = shown.GetComponentsInChildren<TextMeshProUGUI>().Length > 1;
        Say($"the enemy's turn {level.TurnLabel.text}: {shown.GetComponent<TextMeshProUGUI>().text}{(missed ? " (missed)" : "")}; player health {Health()}");
    }
    // Longer than the 1 second turn time given to CombatManager.
    Host.Seconds(1.5f);
}

Host.Frame(120);
Say("victory: combat player shown " + level.CombatPlayer.gameObject.activeSelf + ", Controller enabled " + level.Controller.enabled +
    ", action map " + Host.ActionMap(level.Input));
Host.Trigger(level.Input, "Inventory");
Host.Frame();
Say("opened the overworld inventory: " + level.OverworldInventory.activeInHierarchy + ", " +
    string.Join(", ", level.OverworldRenderers[0].GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text)));

Say("keys: red " + level.Controller.HasKey("red"));
Say("inventory " + level.Controller.Inventory + ", ammo belt " + level.CombatPlayer.AmmoBelt + ", pouch " + level.CombatPlayer.Pouch);
Say("player health " + Health());
Say("action map " + Host.ActionMap(level.Input) + ", errors logged " + Host.Errors.Count);
// Exit code 0 only with no logged errors, no enemy left and the Exploring map back.
return Host.Errors.Count == 0 && manager.Enemies.Count == 0 && Host.ActionMap(level.Input) == "Exploring" ? 0 : 1;

string Health() => level.Core.GetStats().currHealth + "/" + level.Core.GetStats().maxHealth;

void Say(string line) => Console.WriteLine("> " + line);

void Step(KeyCode key, Func<string> what)
{
    Level.Step(key);
    Say(what());
}

void Use(Interactable target, string what)
{
    Level.Use(target);
    Say(what);
}
