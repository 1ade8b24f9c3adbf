/*
 * Serves as the combat state shown while turns pass. On each turn change it pushes itself on turn
 * 0, unwinds the state machine on -1, and points an arrow at the enemy whose index equals the
 * turn. It also pops up a pooled display of that enemy's last skill for m_skillDisplayDuration
 * seconds. Awake embeds a copy of the body-part display with its buttons disabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class WaitingState : MonoBehaviour
{
    [SerializeField] private StateMachine m_stateMachine;
    [SerializeField] private RectTransform m_canvas, m_turnArrow;

    [Space, SerializeField] private GameObject m_partsDisplay;

    [Space, SerializeField] private ObjectPool m_skillDisplayPool;
    [SerializeField] private float m_skillDisplayDuration;

    private void Awake()
    {
        var display = Instantiate(m_partsDisplay, transform);
        display.SetActive(true);

        // WaitingState UI should not have any interactable button
        foreach (var button in display.GetComponentsInChildren<UnityEngine.UI.Button>())
        {
            // Disabling the Button component leaves the copy visible but unclickable.
            button.enabled = false;
        }
    }

    private void Start()
    {
        CombatManager.Instance.m_turnChanged?.AddListener((turn) =>
        {
            if (turn == 0) // If player
            {
                m_stateMachine.PushState(gameObject);
            } else if (turn == -1) // If combat ended 
            {
                // Any count at least the stack size makes PopState reset to the default state.
                m_stateMachine.PopState(100);
            }

            moveArrowToEnemy(turn);
        });
    }

    private void moveArrowToEnemy(int turn)
    {
        if (turn < 0)
        {
            // A negative turn hides the arrow and shows no skill.
            m_turnArrow.gameObject.SetActive(false);
            return;
        }
        else if (turn == 0) // Activate arrow only when player's turn
        {
            // Turns above 0 leave the arrow's active state unchanged.
            m_turnArrow.gameObject.SetActive(true);
        }

        CombatEnemy enemy = null;
        // Turn 0 also indexes Enemies, so on the player's turn the arrow and the skill display go
        // to the first enemy, if there is one.
        if (turn >= 0 && turn < CombatManager.Instance.Enemies.Count)
        {
            enemy = CombatManager.Instance.Enemies[turn] as CombatEnemy;
        }

        if (enemy != null && enemy.UIMarkerPoint != null)
        {
            var pos = Camera.main.WorldToScreenPoint(enemy.UIMarkerPoint.position);
            // The arrow sits 35 pixels below the marker point's screen position, and the skill
            // display 35 pixels above it.
            m_turnArrow.transform.position = pos - Vector3.up * 35;

            GameObject sd = m_skillDisplayPool.GetPooledObject();
            sd.transform.position = pos + Vector3.up * 35;

            sd.GetComponent<SkillDisplay>().DisplaySkill(enemy.LastUsedSkill, enemy.HitLastSkill);
            enemy.LastUsedSkill = "";

            // Each display returns to the pool on its own timer, so several can be visible at
            // once.
            StartCoroutine(returnSkillDisplayAfterDelay(sd));
        }
    }

    IEnumerator returnSkillDisplayAfterDelay(GameObject sd)
    {
        yield return new WaitForSeconds(m_skillDisplayDuration);
        m_skillDisplayPool.ReturnObjectToPool(sd);
    }
}
