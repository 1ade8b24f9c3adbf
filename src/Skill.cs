/*
 * Data asset pairing a skill's costs with the actions it performs.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Skill", menuName = "Scriptable Objects/ Create Skill", order = 1)]
public class Skill : ScriptableObject
{
    public List<Cost> costs;
    public List<Action> actions;
}
