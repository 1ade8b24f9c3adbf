using UnityEngine;

public class InventoryState : MonoBehaviour
{
    [SerializeField] private InventoryRenderer m_pouchRenderer;
    [SerializeField] private InventoryRenderer m_ammoRenderer;
    [SerializeField] private CombatPlayer m_player;
    [SerializeField] private StateMachine m_stateMachine;

    /// <summary>
    /// Runs before the first hide because of StateMachine's one-frame delay. Until then the
    /// renderers find no inventory and draw nothing.
    /// </summary>
    private void Start()
    {
        m_pouchRenderer.inventory = m_player.Pouch;
        m_ammoRenderer.inventory = m_player.AmmoBelt;
    }

    // The item has been set inside the variable SelectedItem of the combat player
    private void PouchItemSelected()
    {
        // Pops only while this state is shown.
        if (gameObject.activeSelf)
        {
            m_stateMachine.PopState();
        }
    }
}
