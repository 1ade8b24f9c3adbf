using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Gère l'état de visée du joueur et affiche les labels des objets sélectionnables.
/// </summary>
public class Aiming : MonoBehaviour
{
    [SerializeField] CombatPlayer m_player;
    [SerializeField] StateMachine m_stateMachine;
    [SerializeField] GameObject m_inventoryState;
    [SerializeField] SlotRenderer m_selectedDisplay;

    List<Selectable> m_selected = new List<Selectable>();

    /// <summary>
    /// The selection is reset when combat ends so that body parts from one fight are not kept into
    /// the next.
    /// </summary>
    private void Start()
    {
        // Life cycle of combat can be checked this way
        CombatManager.Instance.m_combatEnded.AddListener(() => m_selected = new List<Selectable>());
    }

    /// <summary>
    /// Active l'inventaire si le joueur n'a pas de munitions. Affiche le modèle de l'objet sélectionné.
    /// </summary>
    private void OnEnable()
    {
        // If player has no ammo, push the inventory state
        // The inventory state eventually pops the combat state
        if (!m_player.HasAmmo())
        {
            m_stateMachine.PushState(m_inventoryState);
        }

        // Shows the selected item with a count of 1, whatever amount the player holds.
        m_selectedDisplay.RenderSlot(new Inventory.Slot { item = m_player.SelectedItem, amount = 1 });
    }
    
    /// <summary>
    /// Gère la sélection des objets visés par le joueur.
    /// </summary>
    private void Update()
    {
        // If camera is not CombatCam, the gameobject should be disabled
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // If raycast scored ...
        if (Physics.Raycast(ray, out RaycastHit hit))
        {
            // And an interactable is hit
            if (hit.collider.TryGetComponent(out Selectable sel))
            {
                // If the hit body part is already selected, return
                if (m_selected.Contains(sel))
                {
                    // Moving over any part already in the selection, even one inside a whole
                    // entity or side, leaves the selection as it is.
                    return;
                }

                // Unselect previously selected
                foreach (Selectable obj in m_selected)
                {
                    obj.Unselected();
                }

                // Get targeting type of currently used item (= most selective of skills)
                var target = PossibleTarget.BodyPart;
                // Starting from BodyPart, the action with the largest PossibleTarget value decides
                // how much is selected. An item with no actions selects a single part.
                foreach (var action in m_player.SelectedItem.associatedSkill.actions)
                {
                    target = (PossibleTarget)Mathf.Max((int)target, (int)action.possibleTarget);
                }

                switch (target)
                {
                    case PossibleTarget.BodyPart:
                        m_selected = new List<Selectable> { sel };
                        break;
                    case PossibleTarget.CombatEntity:
                        // Selects every Selectable under the entity that owns the hit part.
                        m_selected = sel.BodyPart.CEntity.GetComponentsInChildren<Selectable>().ToList();
                        break;
                    case PossibleTarget.WholeSide:
                        m_selected = new List<Selectable>();
                        // Aiming at the player's own body with a whole-side item selects nothing,
                        // so firing then does nothing.
                        if (!sel.BodyPart.CEntity.IsPlayer)
                        {
                            foreach (var enemy in CombatManager.Instance.Enemies)
                            {
                                var entitySelectables = enemy.GetComponentsInChildren<Selectable>();
                                m_selected.AddRange(entitySelectables);
                            }
                        }
                        break;
                }

                foreach (var selectable in m_selected)
                {
                    selectable.Selected();
                }
            }
        }
        else
        {
            // Only a ray that hits nothing clears the selection. Hitting a collider without a
            // Selectable keeps the current one.
            if (m_selected.Count != 0)
            {
                foreach (Selectable obj in m_selected)
                {
                    obj.Unselected();
                }

                m_selected = new List<Selectable>();
            }
        }
    }

    /// <summary>
    /// Logique de visée de l'action du joueur.
    /// </summary>
    public void OnFire(InputAction.CallbackContext ctx)
    {
        // Input callbacks also arrive while this state is hidden, so they are dropped unless it is
        // active.
        if (!ctx.performed || !gameObject.activeInHierarchy) { return; }

        // Parts of an enemy killed since the selection was made are dropped from it.
        m_selected.RemoveAll(sel => sel == null);

        if (m_selected.Count > 0)
        {
            // Only the first selected part is passed as the target, whatever the size of the
            // selection.
            m_player.TargetBodyPart = m_selected[0].BodyPart;
            m_player.UseItem();
        }
    }

    /// <summary>
    /// Ouvre l'inventaire si celui-ci est ferme, et le ferme s'il est ouvert.
    /// </summary>
    public void OnPouch(InputAction.CallbackContext ctx)
    {
        // Open inventory, but only if it is not open already 
        if (!ctx.performed) { return; }

        // Don't open inventory if there are no ammo
        // Also, if combat hasn't spawn yet, there is no player yet
        if (!m_player.HasAmmo()) { return; }

        // With no ammo the method has already returned, so this key then neither opens nor closes
        // the inventory.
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
