/*
 * Keeps a pooled stun marker beside each stunned enemy, reconciling on every turn change. Markers
 * of destroyed or no-longer-stunned enemies go back to the pool. Stunned enemies that have a
 * marker point but no marker get a new one.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatusEffectDisplay : MonoBehaviour
{
    [SerializeField] ObjectPool m_stunDisplayPool;

    List<System.Tuple<CombatEnemy, GameObject>> m_activeMarkers = new List<System.Tuple<CombatEnemy, GameObject>>();

    private void Start()
    {
        CombatManager.Instance.m_turnChanged?.AddListener((_) =>
        {
            // Remove markers that point to destroyed or non-stunned enemies
            foreach (var entry in m_activeMarkers.ToArray())
            {
                (CombatEnemy enemy, GameObject marker) = entry;
                // The loop runs over an array copy, so entries can be removed from the list; a
                // Unity null check also catches destroyed enemies.
                if (enemy == null || enemy.m_turnsStunned <= 0)
                {
                    m_stunDisplayPool.ReturnObjectToPool(marker);
                    m_activeMarkers.Remove(entry);
                }
            }
            
            // Add markers to newly stunned enemies
            for (int i = 0; i < CombatManager.Instance.Enemies.Count; i++)
            {
                CombatEnemy enemy = CombatManager.Instance.Enemies[i] as CombatEnemy;
                // Enemies without a UIMarkerPoint never get a marker.
                if (enemy.m_turnsStunned <= 0 || enemy.UIMarkerPoint == null) { continue; }
                // This keeps at most one marker per enemy.
                if (m_activeMarkers.Exists(item => item.Item1 == enemy)) { continue; }

                var marker = m_stunDisplayPool.GetPooledObject();
                // The marker is placed 20 pixels to the right of the enemy's marker point on
                // screen, once, when it is created.
                marker.transform.position = Camera.main.WorldToScreenPoint(enemy.UIMarkerPoint.position) + new Vector3(20, 0f);

                m_activeMarkers.Add(new System.Tuple<CombatEnemy, GameObject>(enemy, marker));
            }
        });
    }
}
