/*
 * Enemy AI asset that picks uniformly at random: a skill from its entity's GetSkills list, and a
 * target from the body parts in the player's core tree.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RandomCAI", menuName = "Scriptable Objects/CombatAI/Create Random AI")]
public class RandomCAI : CombatAI
{
    public override Skill ChooseSkill()
    {

        List<Skill> skills = m_combatEntity.GetSkills();
        return skills[Random.Range(0, skills.Count)];
    }

    public override BodyPart ChooseTarget()
    {
        List<BodyPart> validTargets = CombatManager.Instance.Player.Core.FlattenTree();
        return validTargets[Random.Range(0, validTargets.Count)];
    }
}
