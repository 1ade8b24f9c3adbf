/*
 * Starts combat against the serialized encounter list when this object's Start runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestCombatStarter : MonoBehaviour
{
    [SerializeField] public List<CombatEntity> encounter;
    private void Start()
    {
        CombatManager.Instance.StartEncounter(encounter);
    }
}
