using UnityEngine;

/// <summary>
/// Decides an enemy's target part and skill; the owning entity is assigned at the start of each of its turns.
/// </summary>
public abstract class CombatAI: ScriptableObject
{
    protected CombatEntity m_combatEntity;

    public abstract BodyPart ChooseTarget();
    public abstract Skill ChooseSkill();

    public CombatEntity CEntity
    {
        get => m_combatEntity;
        set => m_combatEntity=value;
    }
}
