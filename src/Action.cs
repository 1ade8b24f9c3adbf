using System;

/// <summary>
/// What a skill's action can aim at, from the narrowest to the widest; Aiming takes the largest value.
/// </summary>
public enum PossibleTarget
{
    BodyPart,
    CombatEntity,
    WholeSide,
    AllEntities,
}

/// <summary>
/// What an action does to its target. None is only a stat's lack of vulnerability.
/// </summary>
public enum Effect
{
    None,
    Damage,
    Heal,
    Stun,
}

/// <summary>
/// One step of a skill, resolved by CombatManager.ExecuteAction.
/// </summary>
[Serializable]
public class Action
{
    public PossibleTarget possibleTarget;
    public Effect effect;
    // Damage base, heal fraction of max health or stunned turns, depending on the effect.
    public int intensity;
    public float hitChance;
}
