using AssemblyCSharp;

/// <summary>
/// A follower's part in fights: it wields what it is given.
/// </summary>
public class CombatFollower : Combat
{
    /// <summary>
    /// Equipment added to one of the follower's equipment inventories goes on when nothing there
    /// is equipped yet.
    /// </summary>
    public void OnItemInventoryChanged(Actor changedActor, Actor.InventoryChange context)
    {
        Equipment equipment = changedActor as Equipment;
        if (context != Actor.InventoryChange.Added || equipment == null || equipment.IsEquipped)
        {
            return;
        }
        Inventory inventory = equipment.InventoryLocation.Inventory;
        if (inventory == null || !inventory.Prototype.IsEquipment)
        {
            return;
        }
        foreach (Actor equipped in inventory.EnumerateActors(Inventory.EnumerateOption.EquippedActors))
        {
            return;
        }
        equipment.Equip(true, Equipment.EquipOption.None);
    }
}
