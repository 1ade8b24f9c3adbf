/*
 * Base for a fighter built from a BodyPart tree. Start finds the core part and sets how many
 * critical losses end the entity, and BodyPart.Sever calls back into CritialPartDestroyed until
 * Die runs. Offered skills are the tree's distinct, affordable ones, and UseSkill sends a skill's
 * actions through CombatManager at the target part, its owner, a whole side or everyone.
 * Entity-wide damage and healing are spread over every live part.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public abstract class CombatEntity : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Whether it can be killed by destroying a single critical body part or all need to be destroyed before dying.")]
    protected bool m_needsAllCriticals = true;

    protected BodyPart m_core;
    [HideInInspector]
    public int m_turnsStunned;

    /// <summary>
    /// The part UseSkill aims at; if it is null the skill does nothing.
    /// </summary>
    protected BodyPart m_targetBodyPart;
    protected bool m_isPlayer;

    protected int m_criticalCount;

    public abstract void StartTurn();
    public abstract void Die();
    public BodyPart TargetBodyPart {get => m_targetBodyPart; set => m_targetBodyPart = value;}
    public bool IsPlayer { get => m_isPlayer; }

    // Start is called before the first frame update
    protected void Start()
    {
        // Takes the first BodyPart found on this object or its descendants as the root of the
        // tree.
        BodyPart tCore = GetComponentInChildren<BodyPart>();
        if(tCore == null)
        {
            Debug.LogError("CombatEntity " + name + " doesn't have a BodyPart as an inmediate child");
        }
        m_core = tCore;

        // True needs every critical gone, so the counter starts at their number; false means one
        // critical loss kills, as the tooltip describes.
        m_criticalCount = m_needsAllCriticals ? m_core.CountCriticals() : 1;
    }

    public BodyPart Core
    {
        get => m_core;
    }

    /// <summary>
    /// Consumes one stunned turn per call: with 2 stored, two calls return true and the third
    /// returns false.
    /// </summary>
    protected bool isStunned()
    {
        if(m_turnsStunned > 0)
        {
            m_turnsStunned-=1;
            return true;
        }

        return false;
    }

    public void CritialPartDestroyed()
    {
        // With all criticals required and three critical parts, Die runs on the third loss;
        // otherwise the counter starts at 1 and the first loss kills.
        m_criticalCount -= 1;
        if(m_criticalCount <= 0)
        Die();
    }


    /// <summary>
    /// Only Health costs are handled: the whole tree's current health must exceed the cost, so 10
    /// health cannot pay a cost of 10. A skill with no costs is affordable, and any other resource
    /// throws.
    /// </summary>
    protected bool canAfford(Skill skl)
    {
        foreach(Cost cost in skl.costs)
        {
            switch(cost.resource)
            {
                case Resource.Health:
                {
                    if(m_core.GetStats().currHealth > cost.amount)
                    continue;

                    return false;
                }
                default: 
                {
                    throw new NotImplementedException("UseSkill not implemented for cost of Resource." + cost.resource.ToString() );
                }
            }
        }

        return true;
    }

    public List<Skill> GetSkills()
    {
        // Distinct drops a skill listed on several parts, by default equality, before costs are
        // checked.
        return m_core.GetSkills().Distinct().Where(canAfford).ToList();
    }

    protected bool UseSkill(Skill skill)
    {
        
        // With no target, no action runs and the skill counts as a miss.
        if(m_targetBodyPart == null)
        return false;

        bool didAnyHit = false;

        foreach(Cost cost in skill.costs)
        {
            switch(cost.resource)
            {
                
                default: 
                {
                    throw new NotImplementedException("UseSkill not implemented for cost of Resource." + cost.resource.ToString() );
                }
            }
        }


        // Every action runs in order, even after a hit; the result is true if any ExecuteAction
        // call returned true.
        foreach(Action action in skill.actions)
        {
            switch(action.possibleTarget)
            {
                case PossibleTarget.BodyPart:
                {
                    if(CombatManager.Instance.ExecuteAction(action, this, m_targetBodyPart))
                    {
                        didAnyHit = true;
                    };
                    break;
                }
                case PossibleTarget.CombatEntity:
                {
                    if(CombatManager.Instance.ExecuteAction(action, this, m_targetBodyPart.CEntity))
                    {
                        didAnyHit = true;
                    };
                    break;
                }
                case PossibleTarget.WholeSide:
                {
                    // The side follows the target's owner, so for a non-player target the whole
                    // Enemies list is passed.
                    if(m_targetBodyPart.CEntity.m_isPlayer)
                    {
                        if(CombatManager.Instance.ExecuteAction(action, this, CombatManager.Instance.Player))
                        {
                            didAnyHit = true;
                        };
                    }
                    else
                    {
                        if(CombatManager.Instance.ExecuteAction(action, this, CombatManager.Instance.Enemies))
                        {
                            didAnyHit = true;
                        };
                    }
                    break;
                }
                case PossibleTarget.AllEntities:
                {
                    if(CombatManager.Instance.ExecuteAction(action, this, CombatManager.Instance.Enemies))
                    {
                        didAnyHit = true;
                    };
                    if(CombatManager.Instance.ExecuteAction(action, this, CombatManager.Instance.Player))
                    {
                        didAnyHit = true;
                    };
                    break;
                }
                default: 
                {
                    throw new NotImplementedException("UseSkill not implemented for PossibleTarget." + action.possibleTarget.ToString());
                }
            }
        }

        return didAnyHit;
    }

    public void TakeDamage(int damage)
    {
        // The list is fixed before any damage and puts parents first, so a child of a part severed
        // here still takes damage; if that drops it to zero, its Sever returns at once.
        foreach(BodyPart part in m_core.FlattenTree())
        {
            part.TakeDamage(damage);
        }
    }

    public void Heal(float fraction)
    {
        // Each live part heals by the same fraction of its own max health; severed parts are
        // skipped.
        foreach(BodyPart part in m_core.FlattenTree())
        {
            part.Heal(fraction);
        }
    }
}
