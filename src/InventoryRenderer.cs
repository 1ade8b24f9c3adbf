/*
 * Fills its layout group with one child per slot of the assigned inventory's capacity each time it
 * is enabled. It destroys every child on disable, so the next enable rebuilds from the current
 * contents.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutGroup))]
public class InventoryRenderer : MonoBehaviour
{
    [SerializeField] private GameObject slotPrefab;
    [SerializeField] private GameObject emptySlotPrefab;
    [SerializeField] private CombatPlayer m_player;
    [SerializeField] private bool m_isPouch = true;

    public Inventory inventory;

    private void OnEnable()
    {
        // Nothing is drawn until another component assigns inventory.
        if (inventory == null) { return; }

        // Example: a SlotCount of 6 with 4 filled slots gives 4 item slots followed by 2 empty
        // placeholders.
        for (int index = 0; index < inventory.SlotCount; index++)
        {
            // If the inventory doesn't have slot n°index then create an empty transparent one
            if (index < inventory.Slots.Count)
            {
                var instance = Instantiate(slotPrefab, transform);
                instance.GetComponent<SlotRenderer>().RenderSlot(inventory.Slots[index], m_player, m_isPouch);
                // Ammo belt slots, where m_isPouch is false, also call the player's Reload when
                // clicked.
                if (!m_isPouch)
                {
                    instance.GetComponent<Button>().onClick.AddListener(m_player.Reload);
                }
            }
            else
            {
                Instantiate(emptySlotPrefab, transform);
            }
        }
    }

    private void OnDisable()
    {
        foreach (Transform item in transform)
        {
            // Unity destroys these at the end of the frame, not at once.
            Destroy(item.gameObject); // Clear the slots
        }
    }
}
