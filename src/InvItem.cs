using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(SlotRenderer))]
public class InvItem : MonoBehaviour, IPointerClickHandler
{
    [HideInInspector] public Inventory inventory;
    [HideInInspector] public Inventory ammoBelt;
    [HideInInspector] public Inventory pouch;
    [HideInInspector] public int invID;
    [HideInInspector] public GameObject rendererRoot;

    [SerializeField] private GameObject m_itemDropPrefab;

    /// <summary>
    /// invID names the source: 0 is the overworld inventory, 1 the ammo belt and any other value
    /// the pouch. A left click from 0 only moves items tagged "usable": "ammo" items go to the belt
    /// and the rest go to the pouch one unit at a time. From the belt the whole stack returns to
    /// the inventory, and from the pouch one unit returns; what the inventory cannot take stays in
    /// the source.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // The slot is read before any change, so the amounts below are the ones shown when
        // clicked.
        Inventory.Slot slot = GetComponent<SlotRenderer>().CurrentSlot;

        switch (eventData.button)
        {
            case PointerEventData.InputButton.Left:

                // Inventory case
                switch (invID)
                {
                    // If inventory clicked, there are 2 cases : pouch and ammoBelt
                    case 0:

                        // If the item needs to be moved to combatPlayer's inventory
                        if (slot.item.tags.Contains("usable"))
                        {
                            // Case : ammo belt;
                            if (slot.item.tags.Contains("ammo"))
                            {
                                // At most one belt slot's worth moves per click: a stack of 25
                                // with a SlotSize of 10 moves up to 10. AddItem's result is
                                // subtracted before removal, treating it as the part the belt did
                                // not take.
                                var transfer_amount = Mathf.Clamp(slot.amount, 0, ammoBelt.SlotSize);
                                // Compare it to the rest of the destination and try to transfer items
                                transfer_amount -= ammoBelt.AddItem(slot.item, transfer_amount);

                                // Delete these items in the original inventory
                                inventory.RemoveItem(slot.item, transfer_amount);
                            }

                            // Case : pouch
                            else
                            {
                                // Try to transfer item
                                int movedToPouch = 1 - pouch.AddItem(slot.item, 1);

                                // Delete them in the original inventory
                                inventory.RemoveItem(slot.item, movedToPouch);
                            }
                        }

                        break;

                    // If ammo belt clicked
                    case 1:
                        // Try to transfer the whole stack
                        int takenFromBelt = slot.amount - inventory.AddItem(slot.item, slot.amount);

                        // Only that amount leaves the belt
                        ammoBelt.RemoveItem(slot.item, takenFromBelt);
                        break;

                    // If pouch clicked
                    default:

                        // Transfer items
                        int takenFromPouch = 1 - inventory.AddItem(slot.item, 1);

                        // Delete the right amount
                        pouch.RemoveItem(slot.item, takenFromPouch);
                        break;
                }

                break;

            // The item can be dropped once it is in those cases
            case PointerEventData.InputButton.Right:

                // Drops spawn two units ahead of the Controller found among the parents, at a
                // fixed height of 0.5.
                var parent_transform = GetComponentInParent<Controller>().transform;
                var spawnPosition = parent_transform.position;
                spawnPosition.y = 0.5f; // Try to modify variable spawnPosition

                // The drop carries the whole stack, not one unit.
                var item = Instantiate(m_itemDropPrefab, spawnPosition + parent_transform.forward * 2, Quaternion.identity).GetComponent<Interactable>();
                item.item = slot.item;
                item.amount = slot.amount;

                // Called by hand once item is set so the sprite matches the dropped item right
                // away. Unity still runs Start itself before the first Update.
                item.GetComponent<UpAndDown>().Start();

                // The full amount is removed from whichever container the slot came from.
                switch (invID) 
                {
                    // If the click is from inventory, discard item
                    case 0:
                        inventory.RemoveItem(slot.item, slot.amount);
                        break;

                    // If click is from ammo belt, discard item 
                    case 1:
                        ammoBelt.RemoveItem(slot.item, slot.amount);
                        break;

                    // If the click is from pouch, discard it too
                    default:
                        pouch.RemoveItem(slot.item, slot.amount);
                        break;
                }

                break;
        }


        // Turning the root off and on runs every renderer's OnDisable and OnEnable. This destroys
        // all slot views, this one included, and rebuilds them from the updated contents.
        rendererRoot.SetActive(false);
        rendererRoot.SetActive(true);
    }
}
