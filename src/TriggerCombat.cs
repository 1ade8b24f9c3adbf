/*
 * Starts the encounter when a collider tagged "Player" enters this trigger, then destroys itself
 * so it fires only once.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerCombat : MonoBehaviour
{
    public List<CombatEntity>encounter;
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            CombatManager.Instance.StartEncounter(encounter);
            Destroy(gameObject);
        }
    }
}
