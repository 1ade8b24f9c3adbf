/*
 * Drives whole combat encounters through the test host and checks what a player would see. Each
 * test loads or starts a fight through the Play and Level helpers. It then advances simulated
 * frames or seconds with Host, fires, clicks or triggers input actions. Finally it asserts on the
 * enemy list, part health, the active UI state and the current input action map. After a shot the
 * enemies act in list order before aiming returns, so many tests call Play.UntilPlayerTurn before
 * their next shot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests
{
    /// <summary>
    /// Hit chance defaults to 1, so an action built without it is asserted on as a hit rather than
    /// a random roll.
    /// </summary>
    static Action Act(PossibleTarget target, Effect effect, int intensity, float hitChance = 1f) =>
        new Action { possibleTarget = target, effect = effect, intensity = intensity, hitChance = hitChance };

    /// <summary>
    /// A part counts as selected only while its SpriteRenderer's material is named "Selected". A
    /// part with no renderer or no material makes this throw.
    /// </summary>
    static bool Selected(Component part) => part.GetComponent<SpriteRenderer>().material.name == "Selected";

    [Fact]
    public void EncounterStartsOnThePlayersTurnThenEachEnemyInOrder()
    {
        var l = Play.Fight(2);
        var enemies = Play.Manager.Enemies;
        Assert.True(l.CombatPlayer.gameObject.activeSelf);
        Assert.False(l.Controller.enabled);
        Assert.Equal("Combat", Host.ActionMap(l.Input));
        Assert.Equal(2, enemies.Count);
        Assert.DoesNotContain(l.Rat, enemies);
        // Rounding to two places keeps float error from failing the x comparison of 0.75 and
        // -0.75.
        Assert.Equal(new[] { 0.75f, -0.75f }, enemies.Select(e => (float)Math.Round(e.transform.position.x, 2)));
        Assert.All(enemies, e => Assert.InRange(e.transform.position.z, 2.9f, 3.1f));
        Assert.True(l.Aiming.activeInHierarchy);

        // The label then steps 0, 1, -1: the first enemy acts at once, the second after about a
        // second, and -1 comes with aiming shown again. Each 1.05 s step leaves a small margin.
        Level.Fire(l, enemies[0].Core.transform);
        Assert.Equal("0", l.TurnLabel.text);
        Assert.True(l.WaitingState.activeInHierarchy);
        Host.Seconds(1.05f);
        Assert.Equal("1", l.TurnLabel.text);
        Host.Seconds(1.05f);
        Assert.Equal("-1", l.TurnLabel.text);
        Assert.True(l.Aiming.activeInHierarchy);
    }

    [Fact]
    public void ASecondEncounterStartsOnThePlayersTurnWithOnlyItsEnemies()
    {
        var l = Play.Fight();
        Play.Sure(l.Dart.associatedSkill);
        Play.Weaken(Play.Manager.Enemies[0]);
        Level.Fire(l, Play.Head());
        // Two frames pass after the killing shot before the same level starts a one-enemy fight.
        // That fight's list must hold only its new enemy, and the first turn must be the player's.
        Host.Frame(2);
        Play.Fight(1, l);
        Assert.Single(Play.Manager.Enemies);
        Assert.True(l.Aiming.activeInHierarchy);
        Level.Fire(l, Play.Head());
        Assert.True(l.WaitingState.activeInHierarchy);
    }

    [Fact]
    public void AimingSelectsByTheWidestTargetAndFiresAtTheFirstPart()
    {
        var l = Play.Fight(2);
        var parts = Play.Manager.Enemies.SelectMany(e => e.GetComponentsInChildren<BodyPart>()).ToList();
        var head = Play.Part(Play.Manager.Enemies[0], "Head");
        // This is the top centre of the stub's default 800 × 600 screen, aimed away from every
        // part so the selection clears.
        var sky = new Vector3(400, 599);
        // Each item selects a different number of parts, always including the head: 2 for the rat
        // bomb, 4 for buckshot and 1 for the dart.
        foreach (var (item, count) in new[] { (l.RatBomb, 2), (l.Buckshot, 4), (l.Dart, 1) })
        {
            l.CombatPlayer.SelectedItem = item;
            Host.MouseAt(sky);
            Host.Frame();
            Assert.DoesNotContain(parts, Selected);
            Level.Aim(head.transform);
            Assert.Equal(count, parts.Count(Selected));
            Assert.True(Selected(head));
        }
        Play.Sure(l.Dart.associatedSkill);
        Host.Trigger(l.Input, "Fire");
        // The head starts at 10, since the severing test leaves 6 after 4 damage, so the dart
        // dealt 5. The first belt slot holds the darts, and it drops to 9.
        Assert.Equal(5, head.ThisStats.currHealth);
        Assert.Equal(9, l.CombatPlayer.AmmoBelt.Slots[0].amount);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BodyPartsSeverTheirSubtreeAndCriticalsKill(bool needsAllCriticals)
    {
        var l = Play.Load();
        // This is set on the level's rat before the fight, because the fight's enemies are not
        // l.Rat itself, as the first test asserts.
        Host.Set(l.Rat, "m_needsAllCriticals", needsAllCriticals);
        Play.Fight(1, l);
        var rat = Play.Manager.Enemies[0];
        var head = Play.Part(rat, "Head");
        // The head goes from 10 to 6 and stays attached, so both skills remain. Six more damage
        // severs it, leaving only Bite, only the core in the tree and 22 max health.
        head.TakeDamage(4);
        Assert.Equal(6, head.ThisStats.currHealth);
        Assert.Equal(2, rat.GetSkills().Count);
        head.TakeDamage(6);
        Assert.False(head.gameObject.activeSelf);
        Assert.Equal(needsAllCriticals ? 1 : 0, Play.Manager.Enemies.Count);
        Assert.Equal(new[] { l.Bite }, rat.GetSkills());
        Assert.Equal(new[] { rat.Core }, rat.Core.FlattenTree());
        Assert.Equal(22, rat.Core.GetStats().maxHealth);

        // On the player's core, 30 − 10 = 20. Healing a quarter then adds 0.25 × 30 = 7.5, which
        // the test expects as 28. The full heal stops at 30, while the whole body totals 60.
        l.Core.TakeDamage(10);
        l.Core.Heal(0.25f);
        Assert.Equal(28, l.Core.ThisStats.currHealth);
        l.Core.Heal(1f);
        Assert.Equal(30, l.Core.ThisStats.currHealth);
        Assert.Equal(60, l.Core.GetStats().currHealth);
    }

    [Fact]
    public void ASeveredCriticalIsCountedOnceWhicheverOrderItsSubtreeIsCut()
    {
        var l = Play.Load();
        // The beast is built inactive and activated once its parts exist. Its torso (20 health,
        // Bite) holds a non-critical neck carrying a critical head, and a critical heart.
        var beast = Host.Make("Beast", l.Prefabs.transform, false);
        var prefab = Host.Add<CombatEnemy>(beast, "m_ai", ScriptableObject.CreateInstance<RandomCAI>(), "m_uiMarkerPoint", beast.transform);
        var torso = Level.Part("Torso", beast.transform, Vector3.zero, false, 20, l.Bite);
        Level.Part("Head", Level.Part("Neck", torso.transform, Vector3.up, false, 5).transform, Vector3.up, true, 5);
        Level.Part("Heart", torso.transform, Vector3.right, true, 5);
        beast.SetActive(true);
        Play.Fight(1, l, prefab);
        var cuts = new[] { "Head", "Neck", "Heart" }.Select(n => Play.Part(Play.Manager.Enemies[0], n)).ToList();
        // Cutting the neck after its already severed head must not count that critical again. The
        // beast therefore lives until the heart, its second critical, is cut.
        cuts[0].TakeDamage(5);
        cuts[1].TakeDamage(5);
        Assert.Single(Play.Manager.Enemies);
        cuts[2].TakeDamage(5);
        Assert.Empty(Play.Manager.Enemies);
    }

    [Fact]
    public void EnemyUsesASkillOnAPlayerPartUnlessStunned()
    {
        var l = Play.Fight();
        var rat = (CombatEnemy)Play.Manager.Enemies[0];
        Play.Sure(rat.GetSkills().ToArray());
        // The player's dart can no longer hit, so the rat survives to take its turn.
        l.Dart.associatedSkill.actions[0].hitChance = 0f;
        Level.Fire(l, Play.Head());
        Assert.True(l.WaitingState.activeInHierarchy);
        Assert.True(l.TurnArrow.gameObject.activeSelf);
        var shown = l.WaitingState.GetComponentsInChildren<SkillDisplay>().Single();
        Assert.Contains(Play.Text(shown), new[] { "Bite", "Screech" });
        // One rat skill took between 1 and 3 off the player's 60 total health.
        Assert.InRange(l.Core.GetStats().currHealth, 57, 59);
        Play.UntilPlayerTurn(l);

        // Two stuns, then one enemy turn: the player loses nothing and one stunned turn remains, 2
        // − 1 = 1.
        var stun = Act(PossibleTarget.CombatEntity, Effect.Stun, 1);
        Assert.True(Play.Manager.ExecuteAction(stun, l.CombatPlayer, rat));
        Assert.True(Play.Manager.ExecuteAction(stun, l.CombatPlayer, rat));
        int health = l.Core.GetStats().currHealth;
        Level.Fire(l, Play.Head());
        Assert.Equal(health, l.Core.GetStats().currHealth);
        Assert.Equal(1, rat.m_turnsStunned);
        var marker = l.TurnLabel.GetComponentsInChildren<Transform>().Single(t => t.name == "StunMarker");
        // The stun marker sits 20 pixels right of the rat's marker point projected to the screen,
        // compared to three decimal places.
        Assert.Equal(Camera.main.WorldToScreenPoint(rat.UIMarkerPoint.position).x + 20, marker.position.x, 3);
    }

    [Fact]
    public void EnemiesSharingOneAIAssetEachTakeTheirTurnAfterOneDies()
    {
        var l = Play.Fight(2);
        Play.Sure(l.Dart.associatedSkill);
        Play.Weaken(Play.Manager.Enemies[1]);
        // Enemy 1 dies first, then enemy 0 must still take its turn with no error logged.
        Level.Fire(l, Play.Head(1));
        Play.UntilPlayerTurn(l);
        Level.Fire(l, Play.Head());
        Play.UntilPlayerTurn(l);
        Assert.Empty(Host.Errors);
        Assert.True(l.Aiming.activeInHierarchy);
    }

    [Fact]
    public void DummyRisesAndDropsBackOnItsTurn()
    {
        // A prototype scene: StatusEffectDisplay reads every enemy as a CombatEnemy.
        var l = Play.Load(level => level.TurnLabel.GetComponent<StatusEffectDisplay>().enabled = false);
        var dummy = Host.Make("Dummy", l.Prefabs.transform, false);
        var prefab = Host.Add<DummyCE>(dummy);
        Level.Part("Body", dummy.transform, Vector3.up, true, 20);
        dummy.SetActive(true);
        Play.Fight(1, l, prefab);
        var copy = Play.Manager.Enemies[0];
        float y = copy.transform.position.y;
        // The shot leaves the dummy 1 unit higher at once, and 1.1 s later it is back at y.
        Level.Fire(l, copy.Core.transform);
        Assert.Equal(y + 1, copy.transform.position.y, 3);
        Host.Seconds(1.1f);
        Assert.Equal(y, copy.transform.position.y, 3);
        Play.UntilPlayerTurn(l);
        Assert.True(l.Aiming.activeInHierarchy);
    }

    [Fact]
    public void VictoryReturnsToExploring()
    {
        var l = Play.Fight();
        bool ended = false;
        Play.Manager.m_combatEnded.AddListener(() => ended = true);
        Play.Sure(l.Dart.associatedSkill);
        Play.Weaken(Play.Manager.Enemies[0]);
        Level.Fire(l, Play.Head());
        // No frames advance after the shot, so the end event and the switch back to exploring
        // happen within the killing shot itself.
        Assert.True(ended);
        Assert.False(l.CombatPlayer.gameObject.activeSelf);
        Assert.True(l.Controller.enabled);
        Assert.Equal("Exploring", Host.ActionMap(l.Input));
    }

    [Fact]
    public void ASideAttackThatKillsEveryEnemyEndsTheFight()
    {
        var l = Play.Fight(2);
        Play.Sure(l.Buckshot.associatedSkill);
        Play.Manager.Enemies.ToList().ForEach(Play.Weaken);
        l.CombatPlayer.SelectedItem = l.Buckshot;
        // Buckshot aimed at the second enemy's head must finish both weakened enemies and end the
        // fight within that shot.
        Level.Fire(l, Play.Head(1));
        Assert.Empty(Play.Manager.Enemies);
        Assert.Empty(Host.Errors);
        Assert.Equal("Exploring", Host.ActionMap(l.Input));
    }

    [Fact]
    public void AWholeSideFireAfterAKillHitsTheEnemiesLeft()
    {
        var l = Play.Fight(2);
        Play.Sure(l.Buckshot.associatedSkill);
        var left = Play.Manager.Enemies[1];
        // This transform is taken before the kill. Once enemy 0 is removed, the survivor moves to
        // index 0, but this transform still aims at it.
        var head = Play.Head(1);
        Play.Weaken(Play.Manager.Enemies[0]);
        l.CombatPlayer.SelectedItem = l.Buckshot;
        Level.Fire(l, head);
        Play.UntilPlayerTurn(l);
        int health = left.Core.GetStats().currHealth;
        Level.Fire(l, head);
        Assert.True(left.Core.GetStats().currHealth < health);
    }

    [Fact]
    public void LosingTheCriticalsLoadsTheFirstScene()
    {
        var l = Play.Load();
        Host.Set(l.CombatPlayer, "m_needsAllCriticals", false);
        l.Arm.gameObject.SetActive(false);
        Play.Fight(1, l);
        Play.Weaken(l.CombatPlayer);
        Play.Sure(Play.Manager.Enemies[0].GetSkills().ToArray());
        Level.Fire(l, Play.Head());
        Host.Seconds(2f);
        // With one critical enough and the arm switched off, the weakened player falls to the
        // rat's attack, and two seconds later scene 0 has been requested once.
        Assert.Equal(new object[] { 0 }, Host.ScenesLoaded);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PouchShowsBothInventoriesAndAPouchItemIsUsedOnce()
    {
        var l = Play.Fight();
        Host.Trigger(l.Input, "Pouch");
        Assert.True(l.InventoryState.activeInHierarchy);
        // The pouch renderer has three children, of which two are slots.
        Assert.Equal(3, l.PouchRenderer.transform.childCount);
        Assert.Equal(2, Play.Slots(l.PouchRenderer).Count);
        Assert.Equal(new[] { "Dart", "Buckshot" }, Play.Slots(l.AmmoRenderer).Select(Play.Text));
        Host.Click(Play.Slots(l.PouchRenderer)[0].gameObject);
        Assert.Equal(l.RatBomb, l.CombatPlayer.SelectedItem);
        Host.Trigger(l.Input, "Pouch");
        Assert.True(l.Aiming.activeInHierarchy);

        // With every dart removed, this shot uses up the rat bomb, leaving one pouch slot, and the
        // selection falls back to Dart. Since the darts are empty, the next turn opens the
        // inventory instead of aiming.
        l.CombatPlayer.AmmoBelt.RemoveItem(l.Dart, 10);
        Level.Fire(l, Play.Head());
        Assert.Single(l.CombatPlayer.Pouch.Slots);
        Assert.Equal(l.Dart, l.CombatPlayer.SelectedItem);
        Play.UntilPlayerTurn(l);
        Assert.True(l.InventoryState.activeInHierarchy);
    }

    [Fact]
    public void SelfTargetingButtonsFollowTheirPart()
    {
        var l = Play.Fight();
        // Five stunned turns keep the rat idle, so only the player's own clicks change the arm.
        Play.Manager.Enemies[0].m_turnsStunned = 5;
        Play.Sure(l.Dart.associatedSkill);
        // The third self-targeter belongs to the arm, and clicking it fires the dart at the arm.
        // That takes it from 10 to 5, which the slider shows as 0.5.
        var arm = l.PartsDisplay.GetComponentsInChildren<BodyPartSelfTargeter>()[2];
        Host.Click(arm.gameObject);
        Assert.Equal(5, l.Arm.ThisStats.currHealth);
        Assert.Equal(0.5f, arm.GetComponent<Slider>().value);
        Assert.Equal(new[] { false, false, false }, l.WaitingState.GetComponentsInChildren<Button>().Select(b => b.enabled));
        // After a full heal, two more click rounds take the arm from 10 to 5 to 0. That severs the
        // arm and makes its button non-interactable.
        l.Arm.Heal(1f);
        Assert.Equal(1f, arm.GetComponent<Slider>().value);
        for (int i = 0; i < 2; i++)
        {
            Play.UntilPlayerTurn(l);
            Host.Click(arm.gameObject);
        }
        Play.UntilPlayerTurn(l);
        Assert.False(l.Arm.gameObject.activeSelf);
        Assert.False(arm.GetComponent<Button>().interactable);
    }

    /// <summary>Opens the pouch, clicks an ammo belt slot and presses Reload when the sweep reaches press.</summary>
    static void Reload(Level l, float press, string notifier)
    {
        var slider = l.Slider.GetComponent<Slider>();
        Host.Trigger(l.Input, "Pouch");
        Host.Click(Play.Slots(l.AmmoRenderer)[0].gameObject);
        Assert.True(l.ReloadingState.activeInHierarchy);
        // The sweep holds still for 10 frames. After 6 more frames, the loop steps one frame at a
        // time until the value reaches press.
        float before = slider.value;
        Host.Frame(10);
        Assert.Equal(before, slider.value);
        Host.Frame(6);
        while (slider.value < press) { Host.Frame(); }
        Host.Trigger(l.Input, "Reload");
        Assert.Contains(l.ReloadingState.GetComponentsInChildren<Transform>(), t => t.name == notifier);
        Host.Seconds(0.3f);
    }

    [Fact]
    public void ReloadSucceedsInsideTheMarkedWindowAndFailsOutside()
    {
        var l = Play.Fight();
        Assert.Equal(40f, l.Marker.sizeDelta.x);
        // Pressing at 0.82 gives Success and 0.3 gives Failure. A success passes no turn and
        // leaves the label empty, while a failure starts the enemies' turn and shows 0.
        Reload(l, 0.82f, "Success");
        Assert.True(l.Aiming.activeInHierarchy);
        Assert.Equal("", l.TurnLabel.text);
        Reload(l, 0.3f, "Failure");
        Assert.Equal("0", l.TurnLabel.text);
    }

    [Fact]
    public void AnAmmoPickedAfterRunningOutStaysSelectedAndFires()
    {
        var l = Play.Fight();
        l.CombatPlayer.SelectedItem = l.Buckshot;
        l.CombatPlayer.AmmoBelt.RemoveItem(l.Buckshot, 4);
        Level.Fire(l, Play.Head());
        Play.UntilPlayerTurn(l);
        Assert.True(l.InventoryState.activeInHierarchy);
        // Reload clicks the first belt slot, the darts, so after the shot that slot holds 9 and
        // the selection has stayed on the darts.
        Reload(l, 0.82f, "Success");
        Assert.True(l.Aiming.activeInHierarchy);
        Level.Fire(l, Play.Head());
        Assert.Equal(9, l.CombatPlayer.AmmoBelt.Slots[0].amount);
    }

    [Theory]
    [InlineData(0f, false)]
    [InlineData(1f, true)]
    public void TheHitRollIsClamped(float hitChance, bool hits)
    {
        Play.Fight();
        var act = Act(PossibleTarget.CombatEntity, Effect.Damage, 0, hitChance);
        // Zero intensity keeps the enemy alive over 200 rolls: chance 0 must miss every time and
        // chance 1 must hit every time.
        Assert.All(Enumerable.Range(0, 200), _ => Assert.Equal(hits, Play.Manager.ExecuteAction(act, Play.Manager.Player, Play.Manager.Enemies[0])));
    }

    [Fact]
    public void DamageScalesByMultiplierAndDefense()
    {
        var l = Play.Load();
        Host.Set(l.Core, "stats", new Stats { maxHealth = 30, currHealth = 30, dmgMult = 0.5f });
        Play.Fight(1, l);
        var body = Play.Manager.Enemies[0].Core;
        Host.Set(body, "stats", new Stats { maxHealth = 20, currHealth = 20, defense = 0.5f });
        // With the player core at dmgMult 0.5 and the enemy core at defense 0.5, intensity 10
        // takes the enemy core from 20 to 10.
        Play.Manager.ExecuteAction(Act(PossibleTarget.BodyPart, Effect.Damage, 10), l.CombatPlayer, body);
        Assert.Equal(10, body.ThisStats.currHealth);
    }

    [Fact]
    public void BodyPartActionsRefuseOtherTargetsStunAndNegativeDamage()
    {
        var l = Play.Fight();
        var body = Play.Manager.Enemies[0].Core;
        // A CombatEntity action aimed at a body part and negative damage are both expected to
        // throw ArgumentException. A BodyPart stun is expected to throw NotImplementedException.
        Assert.Throws<ArgumentException>(() => Play.Manager.ExecuteAction(Act(PossibleTarget.CombatEntity, Effect.Damage, 1), l.CombatPlayer, body));
        Assert.Throws<NotImplementedException>(() => Play.Manager.ExecuteAction(Act(PossibleTarget.BodyPart, Effect.Stun, 1), l.CombatPlayer, body));
        Assert.Throws<ArgumentException>(() => body.TakeDamage(-1));
    }

    [Theory]
    [InlineData(21, true)]
    [InlineData(22, false)]
    public void AHealthCostNeedsStrictlyMoreHealth(int cost, bool affordable)
    {
        var l = Play.Fight();
        var rat = Play.Manager.Enemies[0];
        var skill = Level.MakeSkill("Frenzy", PossibleTarget.BodyPart, Effect.Damage, 1, 1f);
        skill.costs.Add(new Cost { resource = Resource.Health, amount = cost });
        // The core's own skill list is replaced by Frenzy alone. GetSkills must then offer it at a
        // cost of 21 but not at 22.
        Host.Set(rat.Core, "skills", new List<Skill> { skill });
        Assert.Equal(affordable, rat.GetSkills().Contains(skill));
    }

    [Fact]
    public void PoppingPastTheStackResetsToTheDefaultState()
    {
        var l = Play.Fight();
        l.CombatUI.PushState(l.InventoryState);
        l.CombatUI.PushState(l.ReloadingState);
        // Popping three states from two pushed over aiming must stop at aiming, the default, with
        // both pushed states hidden.
        l.CombatUI.PopState(3);
        Assert.True(l.Aiming.activeSelf);
        Assert.False(l.InventoryState.activeSelf || l.ReloadingState.activeSelf);
        l.CombatUI.PushState(l.InventoryState);
        l.CombatUI.PopState();
        Assert.True(l.Aiming.activeSelf);
    }
}
