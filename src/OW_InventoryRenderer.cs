/*
 * Renders one of three inventories, chosen by m_invID, as clickable slots. Each filled slot's
 * InvItem receives the ID, all three inventories and the shared rendering root. A click on the
 * slot can then move the item between inventories and refresh every renderer.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutGroup))]
public class OW_InventoryRenderer : MonoBehaviour
{
    [SerializeField] private GameObject m_slotPrefab;
    [SerializeField] private GameObject m_emptySlotPrefab;
    [SerializeField] private Controller m_owPlayer;
    [SerializeField] private CombatPlayer m_combatPlayer;
    [SerializeField] private GameObject m_inventoryRenderingRoot;
    /// <summary>
    /// Uses the same meaning as InvItem: 0 is the overworld inventory, 1 the ammo belt, and any
    /// other value the pouch.
    /// </summary>
    [SerializeField] private int m_invID;

    public Inventory inventory;

    private void Start()
    {
        // Inventory choice depending on the id
        switch (m_invID)
        {
            // Ventory
            case 0:
                inventory = m_owPlayer.Inventory;
                break;

            // Ammo belt
            case 1:
                inventory = m_combatPlayer.AmmoBelt;
                break;

            // Pouch
            default:
                inventory = m_combatPlayer.Pouch;
                break;
        }
    }

    /// <summary>
    /// Unity calls OnEnable before Start, so the first enable returns at the null check unless
    /// inventory was already assigned. Later enables draw the slots.
    /// </summary>
    private void OnEnable()
    {
        if (inventory == null) { return; }

        for (int index = 0; index < inventory.SlotCount; index++)
        {
            // If the inventory doesn't have slot n°index then create an empty transparent one
            if (index < inventory.Slots.Count)
            {
                var instance = Instantiate(m_slotPrefab, transform);
                // isFromPouch is left at its default of true, and the combat player is passed so a
                // click can select the item.
                instance.GetComponent<SlotRenderer>().RenderSlot(inventory.Slots[index], m_combatPlayer);

                var invItem = instance.GetComponent<InvItem>();
                invItem.invID = m_invID;
                // InvItem switches this root off and on after a click, so every renderer under it
                // rebuilds through OnDisable and OnEnable.
                invItem.rendererRoot = m_inventoryRenderingRoot;

                // This is always the overworld inventory, whatever m_invID is, because transfers
                // run between it and the two combat inventories.
                invItem.inventory = m_owPlayer.Inventory;
                invItem.pouch = m_combatPlayer.Pouch;
                invItem.ammoBelt = m_combatPlayer.AmmoBelt;
            }
            else
            {
                Instantiate(m_emptySlotPrefab, transform);
            }
        }
    }

    private void OnDisable()
    {
        foreach (Transform item in transform)
        {
            Destroy(item.gameObject); // Clear the slots
        }
    }
}
