using AssemblyCSharp;

/// <summary>
/// What an inventory is: its id, its size and how its contents count.
/// </summary>
public class InventoryPrototype : PropertyKeyComponent
{
    public Inventory.Id Id;

    /// <summary>
    /// Number of slots; 0 or less for no limit.
    /// </summary>
    public int Capacity;

    /// <summary>
    /// Its actors can be equipped.
    /// </summary>
    public bool IsEquipment;

    /// <summary>
    /// The kind of actor it takes; null for any.
    /// </summary>
    public ActorClass ActorClassPrefab;

    /// <summary>
    /// At most one of its actors is equipped at a time; equipping one unequips the other.
    /// </summary>
    public bool SingleEquipped;

    /// <summary>
    /// Its actors are carried on the owner's person (Inventory.Filter.OnPerson).
    /// </summary>
    public bool OnPerson;

    public bool DestroyContentsInTown;

    public override PropertyKeyComponentGroup.Enum PropertyGroupEnum
    {
        get { return PropertyKeyComponentGroup.Enum.InventoryPrototype; }
    }
}
