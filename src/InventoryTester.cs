using UnityEngine;

public class InventoryTester : MonoBehaviour
{
    public Item deadRat;
    public Item aliveRat;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        // Size 5 and 2 slots: 4 dead rats plus 3 alive rats use both slots. Removing 5 dead rats
        // leaves 1 remaining.
        Inventory inv = new Inventory(5, 2, true);
        inv.AddItem(deadRat, 4);
        inv.AddItem(aliveRat, 3);

        Debug.Log(inv);

       int remaining = inv.RemoveItem(deadRat, 5);
        Debug.Log(inv);
        Debug.Log(remaining.ToString() + " remaining");
    }
}
