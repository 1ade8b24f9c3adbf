/*
 * An Item that carries the Skill the player runs when using it.
 */
using UnityEngine;

[CreateAssetMenu(fileName="UsableItem", menuName = "Scriptable Objects/ Create Usable Item")]
public class UsableItem : Item
{
    public Skill associatedSkill;
}
