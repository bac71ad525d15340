using UnityEngine;

/// <summary>
/// One slot of the shortcut bar; its button uses what the slot shows.
/// </summary>
public class ShortcutSlot : InventorySlot
{
    /// <summary>
    /// Marks the slot at the location as executing, or clears the mark, when its inventory is
    /// shown in a grid.
    /// </summary>
    public static void EnableExecuteVisual(InventoryLocation invLoc, bool enable)
    {
        if (invLoc.IsValid() && invLoc.Inventory.IsBoundToGrid)
        {
            invLoc.Inventory.InventoryGrid.SetActiveSlot(InventoryGrid.SelectionType.Using, enable ? invLoc.Slot : -1, false);
        }
    }

    /// <summary>
    /// The button's tap: a consumable in the slot is used; anything else is left be.
    /// </summary>
    public void OnTap()
    {
        Consumable consumable = (GetBoundActor() != null) ? GetBoundActor().GetComponent<Consumable>() : null;
        if (consumable != null)
        {
            consumable.Use();
        }
    }
}
