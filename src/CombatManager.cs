/*
 * Runs turn-based encounters: StartEncounter spawns copies of the given enemies in a row in front
 * of the player and gives the player the first turn, and the ExecuteAction overloads roll hits and
 * apply damage, healing or stun. changeTurn moves the turn from the player (-1) through each enemy
 * index and back. The player's EndTurn advances at once, while an enemy's EndTurn arms a timer
 * that Update counts down first. A lazily created singleton holds Player, which StartEncounter
 * calls into, so it must be assigned before an encounter starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CombatManager : MonoBehaviour
{
    #region TurnCode
    /// <summary>
    /// Distance ahead of the player at which enemies spawn; each enemy's distance is shifted by a
    /// random amount of up to m_maxDistRandOffset either way.
    /// </summary>
    [SerializeField] private float m_enemyDistance = 3f;
    [SerializeField] private float m_maxDistRandOffset = 0.1f;
    [SerializeField] private float m_enemySpacing = 1.5f;

    /// <summary>
    /// Seconds Update waits after an enemy ends its turn before the next turn starts.
    /// </summary>
    [Space, SerializeField] private float m_turnTime = 1f;

    [HideInInspector] public List<CombatEntity> Enemies = new();
    /// <summary>
    /// -1 is the player's turn; 0 and up index Enemies. StartEncounter resets it; every other change
    /// goes through changeTurn, which increments first.
    /// </summary>
    private int m_currentTurn = -1; // -1 = player turn, 0 = first enemy
    /// <summary>
    /// Counts down only while positive, and only EndTurn sets it, on an enemy's turn.
    /// </summary>
    private float m_turnTimer;
    [HideInInspector] public CombatPlayer Player;

    /// <summary>
    /// Raised after every turn change with the new m_currentTurn, where -1 means the player.
    /// </summary>
    [HideInInspector] public UnityEvent<int> m_turnChanged = new();

    [HideInInspector] public UnityEvent m_combatStarted = new();
    [HideInInspector] public UnityEvent m_combatEnded = new();

    /// <summary>
    /// Returns the existing manager, or creates a GameObject carrying a new one, so callers such as
    /// CombatPlayer.Awake always get a manager.
    /// </summary>
    public static CombatManager Instance
    {
        get
        {
            // Ensure an instance exists in the scene
            if (m_instance == null)
            {
                GameObject go = new GameObject("CombatManager");
                m_instance = go.AddComponent<CombatManager>();
                DontDestroyOnLoad(go); // Optional: keep between scenes
            }
            return m_instance;
        }
    }

    /// <summary>
    /// A second manager destroys its own GameObject, so the first one registered stays the only
    /// instance across scene loads.
    /// </summary>
    private void Awake()
    {
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        m_instance = this;
        DontDestroyOnLoad(gameObject); // Optional: persist through scenes
    }

    public void StartEncounter(List<CombatEntity> enemies)
    {
        // A new fight starts on the player's turn with only its own enemies.
        m_currentTurn = -1;
        Enemies.Clear();
        Player.Prepare();

        Quaternion rot = Player.transform.rotation;
        rot.eulerAngles = new Vector3(rot.eulerAngles.x, rot.eulerAngles.y, rot.eulerAngles.z );

        // Centers the row on the player's forward line: with 3 enemies and spacing 1.5, totalWidth
        // is 1.5, so the sideways offsets are 1.5, 0 and -1.5.
        float totalWidth = (enemies.Count - 1) / 2f * m_enemySpacing;
        for (int i = 0; i < enemies.Count; i++)
        {
            Vector3 pos =
                Player.transform.position +
                (m_enemyDistance + UnityEngine.Random.Range(-m_maxDistRandOffset, m_maxDistRandOffset)) * Player.transform.forward +
                (totalWidth - (i * m_enemySpacing)) * Player.transform.right;

            // Enemies holds the spawned instances, not the prefabs in the passed list.
            Enemies.Add(Instantiate(enemies[i], pos, rot));
        }
        m_combatStarted?.Invoke();
        Player.StartTurn();
    }

    /// <summary>
    /// Hits when a uniform roll in [0,1] is at most hitChance + precision - evasion clamped to
    /// [0,1]; for example 0.8 + 0.1 - 0.3 gives a 60% chance.
    /// </summary>
    bool calcHit(float hitChance, float precision, float evasion)
    {
        return (UnityEngine.Random.Range(0f, 1f) <= Mathf.Clamp01(hitChance + precision - evasion));
    }

    /// <summary>
    /// Damage is scaled up by the caster's multiplier and down by defense, then rounded: 10 * (1 +
    /// 0.5) / (1 + 0.25) = 12.
    /// </summary>
    int calcDamage(int baseDamage, float dmgMult, float defense)
    {
        return Mathf.RoundToInt(baseDamage * (1 + dmgMult) / (1 + defense));
    }

    /// <summary>
    /// A miss returns false and changes nothing; a stun adds intensity to the target's stunned-turn
    /// count, and effects other than damage, heal and stun throw.
    /// </summary>
    public bool ExecuteAction(Action action, CombatEntity caster, CombatEntity target)
    {
        if (!calcHit(action.hitChance, caster.Core.GetStats().precision, target.Core.GetStats().evasion)) return false;

        switch (action.effect)
        {
            case Effect.Damage:
                target.TakeDamage(calcDamage(action.intensity, caster.Core.GetStats().dmgMult, target.Core.GetStats().defense));
                break;
            case Effect.Heal:
                target.Heal(action.intensity);
                break;
            case Effect.Stun:
                target.m_turnsStunned += action.intensity;
                break;
            default:
                throw new NotImplementedException();
        }
        return true;
    }

    /// <summary>
    /// Each target rolls its own hit. The result is true when at least one target was affected. The
    /// loop runs over a copy, since a target that dies removes itself from Enemies.
    /// </summary>
    public bool ExecuteAction(Action action, CombatEntity caster, List<CombatEntity> targets)
    {
        bool successfullyApplied = false;
        foreach (CombatEntity target in new List<CombatEntity>(targets))
        {
            if (ExecuteAction(action, caster, target))
            {
                successfullyApplied =true;
            }
        }

        return successfullyApplied;
    }

    /// <summary>
    /// Only Damage and Heal apply to a body part, and the action must be marked as targeting body
    /// parts or an ArgumentException is thrown.
    /// </summary>
    public bool ExecuteAction(Action action, CombatEntity caster, BodyPart target)
    {
        if (action.possibleTarget != PossibleTarget.BodyPart) throw new ArgumentException("Action has possibleTarget of " + action.possibleTarget + "but a BodyPart was provided as targets.");
        
        // When CountCriticals returns zero, the part's own stats supply evasion and defense;
        // otherwise the stats of its owning entity's core are used.
        Stats targetStats = target.CountCriticals() == 0 ? target.GetStats() : target.CEntity.Core.GetStats();

        if (!calcHit(action.hitChance, caster.Core.GetStats().precision, targetStats.evasion)) return false;

        switch (action.effect)
        {
            case Effect.Damage:
                target.TakeDamage(calcDamage(action.intensity, caster.Core.GetStats().dmgMult, targetStats.defense));
                break;
            case Effect.Heal:

                target.Heal(action.intensity);
                break;
            default:
                throw new NotImplementedException("ExecuteAction not implemented for applying effect "+ action.effect+ " to BodyPart");
        }
        return true;
    }

    /// <summary>
    /// Calling this again during an enemy's turn restarts the wait from m_turnTime.
    /// </summary>
    public void EndTurn()
    {
        if(m_currentTurn == -1) changeTurn();
        else m_turnTimer = m_turnTime;   
    }

    private void Update()
    {

        if (m_turnTimer > 0)
        {
            m_turnTimer -= Time.deltaTime;
            if(m_turnTimer <= 0)
            {
                changeTurn();
            }
        }

    }

    /// <summary>
    /// With two enemies, the turn goes -1 to 0, 0 to 1, then 1 to 2, which is past the end, so it
    /// resets to -1 for the player. m_turnChanged fires even when combat has just ended.
    /// </summary>
    void changeTurn()
    {
        m_currentTurn++;

        // Checked first, so a fight whose last enemy died ends at the next turn change, even in
        // the middle of a round.
        if (Enemies.Count <= 0)
        {
            m_combatEnded?.Invoke();
            Player.OnVictory();

        }else if (m_currentTurn >= Enemies.Count)
        {
            m_currentTurn = -1;
            Player.StartTurn();
        }
        else
        {
            Enemies[m_currentTurn].StartTurn();
        }
        m_turnChanged?.Invoke(m_currentTurn);
    }

    #endregion
    // Static instance
    private static CombatManager m_instance;
}
