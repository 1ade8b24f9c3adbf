/*
 * Defines a world object that acts by its type when the player uses it. A key gives its ID to the
 * player and disappears. A door or chest opens only if the player holds requiredKeyID. An item
 * tries to go into the player's Inventory.
 */
using UnityEngine;

public class Interactable : MonoBehaviour
{


    public enum InteractableType
    {
        Key,
        Door,
        Chest,
        Item,
    }

    public InteractableType interactableType;

    public string keyID = "";
    public string requiredKeyID = "";
    public Item item;
    public int amount;

    private bool isOpened = false;


    public void Interact(Controller player)
    {
        switch (interactableType)
        {
            case InteractableType.Key:
                // A key with an empty keyID does nothing and stays in the scene.
                if (!string.IsNullOrEmpty(keyID))
                {
                    player.AddKey(keyID);
                    Destroy(gameObject);
                }
                break;

            case InteractableType.Door:
                // An empty requiredKeyID, or a door that is already open, makes the interaction do
                // nothing.
                if (!isOpened && !string.IsNullOrEmpty(requiredKeyID))
                {
                    if (player.HasKey(requiredKeyID))
                    {
                        Open();
                    }
                    else
                    {
                        Debug.Log("Necesitas la llave correcta para abrir esta puerta.");
                    }
                }
                break;

            case InteractableType.Chest:
                if (!isOpened && !string.IsNullOrEmpty(requiredKeyID))
                {
                    if (player.HasKey(requiredKeyID))
                    {
                        Open();
                    }
                    else
                    {
                        Debug.Log("Necesitas la llave correcta para abrir este cofre.");
                    }
                }
                break;

            case InteractableType.Item:
                int remainingItems = player.Inventory.AddItem(item, amount);
                // The pickup is destroyed only when AddItem returns zero or less; otherwise it keeps
                // what the inventory could not take.
                if (remainingItems <= 0)
                {
                    Destroy(gameObject);
                }
                else
                {
                    // For example, offering 10 when AddItem returns 3 sets amount to 3, so the
                    // next interaction offers only those 3.
                    amount = remainingItems;
                }
                break;
        }
    }

    private void Open()
    {
        // Opening only sets this flag and logs, and the flag is what stops further key checks on
        // this object.
        isOpened = true;
        Debug.Log(gameObject.name + " ha sido abierto.");
    }
}
