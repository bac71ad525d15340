/// <summary>
/// A slot of an inventory. A struct, so copies never share state. Slot -1 asks for the first free
/// slot when an actor moves there; only a location with an inventory and a slot of 0 or more is
/// valid.
/// </summary>
public struct InventoryLocation
{
    public static readonly InventoryLocation Invalid = new InventoryLocation(null, -1);

    public Inventory Inventory;
    public int Slot;

    public InventoryLocation(Inventory inventory, int slot)
    {
        Inventory = inventory;
        Slot = slot;
    }

    public bool IsValid()
    {
        return Inventory != null && Slot >= 0;
    }

    public override string ToString()
    {
        return string.Format("{0} slot {1}", (Inventory != null) ? Inventory.ToString() : "no inventory", Slot);
    }
}
