using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid of slots that shows one inventory. It keeps, for each kind of selection, which slots
/// are selected.
/// </summary>
public class InventoryGrid : MonoBehaviour
{
    public enum SelectionType
    {
        Highlight,
        Using,
    }

    private Dictionary<SelectionType, HashSet<int>> m_activeSlots = new Dictionary<SelectionType, HashSet<int>>();

    public Inventory BoundInventory { get; private set; }

    /// <summary>
    /// Shows the inventory: its actors' objects are active while the grid shows them.
    /// </summary>
    public void Bind(Inventory inventory)
    {
        Unbind();
        BoundInventory = inventory;
        inventory.InventoryGrid = this;
        showActors(true);
    }

    public void Unbind()
    {
        if (BoundInventory != null)
        {
            showActors(false);
            BoundInventory.InventoryGrid = null;
            BoundInventory = null;
        }
        m_activeSlots.Clear();
    }

    private void showActors(bool show)
    {
        foreach (Actor actor in BoundInventory.EnumerateActors())
        {
            actor.gameObject.SetActive(show);
        }
    }

    public void SetActiveSlot(SelectionType type, int slot, bool active)
    {
        HashSet<int> slots;
        if (!m_activeSlots.TryGetValue(type, out slots))
        {
            slots = new HashSet<int>();
            m_activeSlots[type] = slots;
        }
        if (active)
        {
            slots.Add(slot);
        }
        else
        {
            slots.Remove(slot);
        }
    }
}
