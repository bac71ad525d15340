/// <summary>
/// Named access to a player's inventories.
/// </summary>
public class PlayerInventories
{
    private InventoryCollection m_inventories;

    public PlayerInventories(InventoryCollection inventories)
    {
        m_inventories = inventories;
    }

    /// <summary>
    /// The party: the followers travelling with the player, or null when the player has no such
    /// inventory.
    /// </summary>
    public Inventory Followers
    {
        get { return m_inventories.GetInventoryById(Inventory.Id.Followers); }
    }
}
