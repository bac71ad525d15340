using AssemblyCSharp;

/// <summary>
/// An actor that can be picked up and carried: weapons, armour, potions, gold. Items from the same
/// prefab that are not equipment stack in one inventory slot, their count held in the Quantity
/// property.
/// </summary>
public class Item : BaseItem
{
    /// <summary>
    /// How many of this item one inventory slot holds; 0 for no limit.
    /// </summary>
    public int InventoryLimit;

    /// <summary>
    /// Whether this entry of the item's properties came from an affix gained since the game was
    /// loaded. Items gain no affixes yet, so none did.
    /// </summary>
    public bool IsPropertyFromNewAffix(Property id, PropertyParam param0, PropertyParam param1)
    {
        return false;
    }
}
