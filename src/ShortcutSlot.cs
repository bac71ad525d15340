using UnityEngine;

/// <summary>
/// One slot of the shortcut bar.
/// </summary>
public class ShortcutSlot : MonoBehaviour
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
}
