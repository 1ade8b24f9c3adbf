/*
 * Models one node of a body-part tree owned by a CombatEntity. Awake links each part to its
 * BodyPart parent and direct BodyPart children, and Start walks that chain up to the root part to
 * find the owner. Skills, stats and live parts are gathered recursively over the subtree. Health
 * at zero or below severs a part, deactivating its subtree and reporting critical parts to the
 * owner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using System;
using Unity.Mathematics;

public class BodyPart : MonoBehaviour
{
    /// <summary>
    /// Direct BodyPart children only, collected once in Awake; deeper parts are reached through
    /// recursion.
    /// </summary>
    List<BodyPart> children = new List<BodyPart>();
    private BodyPart parent;
    
    /// <summary>
    /// Set in Awake only on the root part, whose transform parent holds the CombatEntity; other
    /// parts get it in Start.
    /// </summary>
    public CombatEntity CEntity { get; private set; }

    [SerializeField]
    List<Skill> skills = new List<Skill>();
    [SerializeField]
    private bool isCritical;
    [SerializeField]
    private Stats stats;
    /// <summary>
    /// This part's own stats alone, unlike GetStats, which adds in the subtree.
    /// </summary>
    public Stats ThisStats {get{return stats;}}

    [Space]
    public UnityEvent<float> m_damaged = new UnityEvent<float>();
    public UnityEvent<float> m_healed = new UnityEvent<float>();

    void Awake()
    {
        BodyPart tParent;

        if(transform.parent.TryGetComponent<BodyPart>(out tParent))
        {
            parent = tParent;
        } else
        {
            CombatEntity tCE;
            if(transform.parent.TryGetComponent<CombatEntity>(out tCE))
            {
                CEntity = tCE;
            }
            else
            {
                Debug.LogError("Body part " + name + " has no CombatEntity or BodyPart parent");
            }
        }

        foreach(Transform childT in transform)
        {
            BodyPart child;
            if(childT.TryGetComponent<BodyPart>(out child))
            {
                children.Add(child);
            }
        }
    }

    void Start()
    {
        // Recurses up the parent links until it reaches a part with CEntity set, normally the
        // root, so the parent links from Awake must already be in place.
        CEntity = getCombatEntity();
    }

    CombatEntity getCombatEntity()
    {
        if(CEntity != null) 
        {
            return CEntity;
        }
        else
        {
            return parent.getCombatEntity();
        }
    }

    public List<Skill> GetSkills()
    {
        // A severed part, or any part under one, yields no skills; duplicates across parts are
        // kept here.
        if(!gameObject.activeInHierarchy)
        return new List<Skill>();
        
        List<Skill> output = new List<Skill>(skills);
        
        foreach(BodyPart child in children)
        {
            output = output.Concat(child.GetSkills()).ToList();
        }

        return output;
    }

    public Stats GetStats()
    {
        Stats output = stats.Clone();

        foreach(BodyPart child in children)
        {
            // A severed child answers with zeroed stats except max health, so its max health still
            // enters the sum while its other stats drop out.
            output = output.Add(child.GetStats());
        }

        // activeSelf rather than activeInHierarchy works because Sever deactivates every part of
        // the subtree itself.
        if(!gameObject.activeSelf)
        {
            Stats killedStats = Stats.Zero;
            killedStats.maxHealth = output.maxHealth;
            
            return killedStats;
        }
        else
        {
            return output;
        }
    }

    public void Sever()
    {
        // A part already severed, with its subtree, is not counted again.
        if(!gameObject.activeSelf)
        return;

        // CEntity is null until Start has run, so a part severed before then reports nothing to
        // the owner.
        if(isCritical && CEntity != null)
        CEntity.CritialPartDestroyed();

        // Children are severed before this part is deactivated; those severed earlier return at
        // once, so each critical descendant is counted once.
        foreach (BodyPart child in children)
        {
            child.Sever();
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Deals damage to the body part, severing it if health hits 0.
    /// </summary>
    public void TakeDamage(int damage)
    {
        if(damage < 0)
        throw new System.ArgumentException("Damage cannot be negative");
        

        // Health may go below zero; any result at or under zero severs, and m_damaged fires only
        // when the part survives.
        stats.currHealth -= damage;
        
        if(stats.currHealth <= 0)
        {
            Sever();
        }
        else
        {
            m_damaged?.Invoke(stats.NormalizedHealth());
        }
    }

    /// <summary>
    /// Heals the body part, capping at max health.
    /// </summary>
    /// <param name="fraction">Fraction of the max health to heal by.</param>
    public void Heal(float fraction)
    {
        // With maxHealth 30 and fraction 0.2 this heals 6; from 27 that gives 33, clamped to 30. A
        // negative fraction lowers health, stopping at 0 without severing.
        int amountToHeal = Mathf.RoundToInt(stats.maxHealth * fraction);

        stats.currHealth = math.clamp( stats.currHealth + amountToHeal, 0, stats.maxHealth);

        m_healed?.Invoke(stats.NormalizedHealth());
    }

    public int CountCriticals()
    {
        // Counts critical parts in the whole subtree, severed or not.
        int output = isCritical ? 1 : 0;

        foreach(BodyPart child in children)
        {
            output += child.CountCriticals();
        }

        return output;
    }

    public List<BodyPart> FlattenTree()
    {
        if(!gameObject.activeInHierarchy)
        return new List<BodyPart>();

        // Pre-order, this part before its descendants; severed branches are left out entirely.
        List<BodyPart> output = new List<BodyPart>(){this};

        foreach (BodyPart child in children)
        {
            output = output.Concat(child.FlattenTree()).ToList();
        }
    
        return output;
    }

}
