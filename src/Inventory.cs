using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Slot-based stacks of items. Each slot holds one item type, up to slotSize.
/// </summary>
public class Inventory
{
    public enum FilterMode
    {
        None = 0,
        FilterIn = 1,
        FilterOut = 2,
    }

    private int slotSize;
    public int SlotSize { get { return slotSize; } }
    private int slotCount;
    public int SlotCount { get { return slotCount; } }
    /// <summary>
    /// When false, an item may fill at most one slot and the surplus is returned.
    /// </summary>
    private bool repeatingSlots;
    FilterMode filterMode;
    List<string> filter;

    private List<Slot> slots = new List<Slot>();
    public List<Slot> Slots { get { return slots; } }

    public Inventory(int slotSize, int slotCount, bool repeatingSlots, FilterMode filterMode = FilterMode.None, List<string> filter = null)
    {
        this.slotSize = slotSize;
        this.slotCount = slotCount;
        this.repeatingSlots = repeatingSlots;
        this.filterMode = filterMode;
        this.filter = filter;
    }

    /// <summary>
    /// Attempts adding an amount of item to the inventory
    /// </summary>
    /// <param name="item">Item to be added</param>
    /// <param name="addAmount">Amount of the item to be added</param>
    /// <returns>Amount of item left after adding (Returns addAmount if item can't be added)</returns>
    public int AddItem(Item item, int addAmount = 1)
    {
        bool allowed = false;
        switch (filterMode)
        {
            case FilterMode.None:
                allowed = true;
                break;
            case FilterMode.FilterIn:
                // FilterIn requires the item to carry every filter tag, not just one of them.
                allowed = !filter.Except(item.tags).Any();

                break;
            case FilterMode.FilterOut:
                allowed = true;
                foreach (string tag in item.tags)
                {
                    if (filter.Contains(tag)) allowed = false;
                }
                break;
        }
        if(!allowed) return addAmount;

        // Tops up existing stacks of the same item before opening new slots.
        foreach (Slot slot in slots) {
            if (slot.item == item) {
                int spaceInSlot = slotSize - slot.amount;
                if (spaceInSlot > 0)
                {
                    if(spaceInSlot >= addAmount)
                    {
                        slot.Add(addAmount);
                        return 0; //Item added succesfully
                    }
                    else
                    {
                        addAmount -= spaceInSlot;
                        slot.Add(spaceInSlot);
                    }
                }
                // Without repeating slots a full slot of the item still ends the adding.
                if (!repeatingSlots) return addAmount;
            }
        }

        while(slots.Count < slotCount)
        {
            // A new slot takes at most slotSize. Adding 7 with size 5 fills one slot with 5 and
            // carries 2 on.
            int addInSlot = System.Math.Clamp(addAmount, 0, slotSize);
            addAmount -= addInSlot;
            slots.Add(new Slot { item = item, amount = addInSlot});
            if (addAmount <= 0) return 0;
            if (!repeatingSlots) return addAmount;
        }

        return addAmount;
    }

    /// <summary>
    /// Removes an amount of an item from the inventory (Doesn't remove if invalid amount is provided)
    /// </summary>
    /// <param name="item">Item to be removed</param>
    /// <param name="remAmount">Amount of the item to be removed</param>
    /// <returns>Amount of item left after removing (Doesn't remove if invalid amount is provided</returns>
    public int RemoveItem(Item item, int remAmount = 1)
    {
        // Walks backwards so that RemoveAt on emptied slots leaves the unvisited indices
        // unchanged.
        for (int i = slots.Count-1; i >= 0; i--) {
            if (slots[i].item == item) {
                int removedInSlot = System.Math.Clamp(remAmount, 0, slots[i].amount);
                slots[i].Remove(removedInSlot);
                remAmount -= removedInSlot;
                if (slots[i].amount <= 0) 
                    slots.RemoveAt(i);
            }
        }
        // What could not be removed. 0 means the full amount came out.
        return remAmount;
    }

    /// <summary>
    /// Checks if there are at least the given amount of item in the inventory
    /// </summary>
    public bool CheckItem(Item item, int amount = 1)
    {
        int count = 0;
        foreach (Slot slot in slots)
        {
            if (slot.item == item)
            {
                count += slot.amount;
            }
        }
        return count >= amount;
    }

    public class Slot
    {
        public Item item;
        public int amount;
        public void Add(int amount)
        {
            this.amount += amount;
        }
        public void Remove(int amount)
        {
            this.amount -= amount;
        }

        public override string ToString()
        {
            return "{" + item.name + ", " + amount + "}";
        }
    }

    /// <summary>
    /// Lists every slot up to slotCount, with unused ones shown as EmptySlot.
    /// </summary>
    public override string ToString()
    {
        string result = "{";
        for (int i = 0; i < slotCount; i++)
        {
            if (i < slots.Count)
            {
                result += slots[i]?.ToString();
            }
            else
            {
                result += "EmptySlot";
            }

            if(i < slotCount - 1)
            {
                result += ", ";
            }
        }

        result += "}";
        return result;
    }
}
