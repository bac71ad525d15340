/// <summary>
/// The shortcut bar's inventory.
/// </summary>
public class ShortcutInventory : Inventory
{
    public ShortcutInventory(InventoryPrototype prototype, Actor owner) : base(prototype, owner)
    {
    }

    /// <summary>
    /// The first empty slot of the bar after afterSlot (-1 to start at the first); the slot at
    /// vacating counts as empty when it is in this inventory, as for an actor moving along the
    /// bar. -1 when there is none.
    /// </summary>
    public int NextFreeSlot(InventoryLocation vacating, int afterSlot)
    {
        for (int i = afterSlot + 1; i < Prototype.Capacity; i++)
        {
            if (GetActor(i) == null || (vacating.Inventory == this && vacating.Slot == i))
            {
                return i;
            }
        }
        return -1;
    }
}
