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
    /// The equipped spell in the slot of the user's shortcut bar marked as using: the spell a tap
    /// in the dungeon casts. Null when no slot is marked or its spell is not equipped.
    /// </summary>
    public static Spell GetSelectedSpell(Actor user)
    {
        Inventory shortcuts = user.GetInventoryById(Inventory.Id.Shortcut);
        if (shortcuts == null || !shortcuts.IsBoundToGrid)
        {
            return null;
        }
        Spell spell = shortcuts.GetActor(shortcuts.InventoryGrid.GetActiveSlot(InventoryGrid.SelectionType.Using)) as Spell;
        return (spell != null && spell.IsEquipped) ? spell : null;
    }

    /// <summary>
    /// The button's tap: a spell in the slot, equipped first unless its holder is silenced, is
    /// selected, its slot marked as using, or when it already is, deselected; a consumable in the
    /// slot is used; anything else is left be.
    /// </summary>
    public void OnTap()
    {
        Spell spell = GetBoundActor() as Spell;
        if (spell != null && (spell.IsEquipped || (!spell.GetUltimateContainer().IsSilenced() && spell.Equip(true, Equipment.EquipOption.None))))
        {
            InventoryLocation invLoc = spell.InventoryLocation;
            invLoc.Inventory.InventoryGrid.SetActiveSlot(InventoryGrid.SelectionType.Using, invLoc.Slot, true);
            Debug.Log(spell.TranslateDisplayName() + ((GetSelectedSpell(invLoc.Inventory.Owner) == spell) ? " selected" : " deselected"));
            return;
        }
        Consumable consumable = (GetBoundActor() != null) ? GetBoundActor().GetComponent<Consumable>() : null;
        if (consumable != null)
        {
            consumable.Use();
        }
    }
}
