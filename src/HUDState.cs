/*
 * Toggles the inventory on performed input. It pushes the inventory state while this HUD is active
 * and the inventory is not, and pops it when the inventory is active.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class HUDState : MonoBehaviour
{
    [SerializeField]
    StateMachine m_stateMachine;
    [SerializeField]
    GameObject m_inventoryState;

    public void OnInventory(InputAction.CallbackContext ctx)
    {
        if (!ctx.performed)
        {
            return;
        }

        if (gameObject.activeInHierarchy && !m_inventoryState.activeInHierarchy)
        {
            m_stateMachine.PushState(m_inventoryState);
        }
        else if (m_inventoryState.activeInHierarchy)
        {
            m_stateMachine.PopState();
        }
    }
}
