/*
 * Combat stat block handled by value: Zero is an all-zero start, Add sums every numeric field
 * pairwise, and Clone copies every field. Because Stats is a struct, Add and Clone return new
 * values and leave both operands unchanged.
 */
using System;


using UnityEngine;

//Stats dont have to all be used per entity
[Serializable]
public struct Stats
{
    public int maxHealth;
    public int currHealth;
    public float precision;
    public float defense;
    public float evasion;
    public float dmgMult;
    public float critChance;
    public float critDamage;
    public Effect vulnerability;

    public static Stats Zero
    {
        get
        {
            return new Stats()
            {
                maxHealth = 0,
                currHealth = 0,
                precision = 0,
                defense = 0,
                evasion = 0,
                dmgMult = 0,
                critChance = 0,
                critDamage = 0,
                vulnerability = Effect.None,
            };
        }
    }

    /// <summary>
    /// The result keeps this instance's vulnerability and ignores the other's.
    /// </summary>
    public Stats Add(Stats other)
    {
        return new Stats()
        {
            maxHealth = maxHealth + other.maxHealth,
            currHealth = currHealth + other.currHealth,
            precision = precision + other.precision,
            defense = defense + other.defense,
            evasion = evasion + other.evasion,
            dmgMult = dmgMult + other.dmgMult,
            critChance = critChance + other.critChance,
            critDamage = critDamage + other.critDamage,
            vulnerability = vulnerability //NOTE: currently only takes current one, should be changed if we'll have more than 1 vulnerability at once
        };
    }

    public Stats Clone()
    {
        return new Stats()
        {
            maxHealth = maxHealth,
            currHealth = currHealth,
            precision = precision,
            defense = defense,
            evasion = evasion,
            dmgMult = dmgMult,
            critChance = critChance,
            critDamage = critDamage,
            vulnerability = vulnerability
        };
    }
    /// <summary>
    /// Uses float division clamped to [0,1], so 30 of 120 gives 0.25. With maxHealth 0, a positive
    /// currHealth gives 1 and a currHealth of 0 gives NaN.
    /// </summary>
    public readonly float NormalizedHealth()
    {
        return Mathf.Clamp01((float)currHealth / maxHealth);
    }
}
