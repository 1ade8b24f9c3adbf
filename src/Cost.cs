using System;

/// <summary>
/// What a skill can be paid with.
/// </summary>
public enum Resource
{
    Health,
}

/// <summary>
/// A price of a skill, checked by CombatEntity.canAfford.
/// </summary>
[Serializable]
public class Cost
{
    public Resource resource;
    public int amount;
}
