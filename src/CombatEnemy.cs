using System.Collections.Generic;
using UnityEngine;


public class CombatEnemy : CombatEntity
{
    [SerializeField]
    private CombatAI m_ai;
    [SerializeField]
    private Transform m_uiMarkerPoint;

    [HideInInspector]
    public string LastUsedSkill = "";
    [HideInInspector]
    public bool HitLastSkill = true;
    public Transform UIMarkerPoint { get => m_uiMarkerPoint; }

    // Start is called before the first frame update
    void Start()
    {
        // Base Start sets the core and critical count.
        base.Start();
    }
    
    public override void StartTurn()
    {
        // A stunned enemy spends its turn, and isStunned uses up one stunned turn.
        if(isStunned())
        {
            CombatManager.Instance.EndTurn();
            return;
        }

        // Enemies may share one AI asset, so it is bound to this entity for its own turn.
        m_ai.CEntity = this;
        m_targetBodyPart = m_ai.ChooseTarget();
        Skill skill = m_ai.ChooseSkill();
        // The chosen target must be set before UseSkill, which reads it.
        HitLastSkill = UseSkill(skill);  
        LastUsedSkill = skill.name;
        CombatManager.Instance.EndTurn();
    }

    /// <summary>
    /// Removes itself from the enemy list before destruction so it is not targeted again.
    /// </summary>
    public override void Die()
    {
        CombatManager.Instance.Enemies.Remove(this);
        Destroy(gameObject);
    }
}
