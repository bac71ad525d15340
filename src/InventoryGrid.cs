using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid of slots that shows one inventory: each actor of it is shown, in the slot of its
/// location, and follows it as it comes, moves and goes. Of each kind of selection one slot at a
/// time is the active one.
/// </summary>
public class InventoryGrid : MonoBehaviour
{
    public enum SelectionType
    {
        Highlight,
        Using,
    }

    private List<InventorySlot> m_slots;
    private Dictionary<SelectionType, int> m_activeSlots = new Dictionary<SelectionType, int>();

    public Inventory BoundInventory { get; private set; }

    public int Capacity
    {
        get { return (m_slots != null) ? m_slots.Count : 0; }
    }

    /// <summary>
    /// Gathers the grid's slots: its InventorySlot children, inactive ones included, in hierarchy
    /// order. Bind does it first when it has not been done.
    /// </summary>
    public void InitializeGrid()
    {
        m_slots = new List<InventorySlot>(GetComponentsInChildren<InventorySlot>(true));
    }

    /// <summary>
    /// Null for a slot the grid doesn't have.
    /// </summary>
    public InventorySlot GetInventorySlot(int slot)
    {
        return (slot >= 0 && slot < Capacity) ? m_slots[slot] : null;
    }

    /// <summary>
    /// The slot's index in the grid, the slot of the bound inventory it shows; -1 for a slot the
    /// grid doesn't have.
    /// </summary>
    public int IndexOf(InventorySlot slot)
    {
        return (m_slots != null) ? m_slots.IndexOf(slot) : -1;
    }

    /// <summary>
    /// Shows the inventory: each actor that getLocationToBind places is active and in its slot.
    /// </summary>
    public void Bind(Inventory inventory)
    {
        if (inventory == null)
        {
            Debug.LogError("No inventory to bind to " + this);
            return;
        }
        Unbind();
        if (m_slots == null)
        {
            InitializeGrid();
        }
        BoundInventory = inventory;
        inventory.InventoryGrid = this;
        foreach (Actor actor in inventory.EnumerateActors())
        {
            InventoryLocation invLoc = getLocationToBind(actor);
            if (invLoc.IsValid())
            {
                bindActor(actor, invLoc.Slot);
            }
        }
    }

    /// <summary>
    /// Stops showing the inventory: its actors go inactive, the slots empty and no slot stays
    /// selected.
    /// </summary>
    public void Unbind()
    {
        if (BoundInventory != null)
        {
            foreach (Actor actor in BoundInventory.EnumerateActors())
            {
                actor.gameObject.SetActive(false);
            }
            BoundInventory.InventoryGrid = null;
            BoundInventory = null;
        }
        for (int i = 0; i < Capacity; i++)
        {
            m_slots[i].Bind(null);
        }
        foreach (SelectionType type in new List<SelectionType>(m_activeSlots.Keys))
        {
            SetActiveSlot(type, -1, false);
        }
    }

    /// <summary>
    /// The active slot of the kind of selection; -1 when there is none.
    /// </summary>
    public int GetActiveSlot(SelectionType type)
    {
        int slot;
        return m_activeSlots.TryGetValue(type, out slot) ? slot : -1;
    }

    /// <summary>
    /// Makes the slot the active one of its kind of selection, in place of the one before; -1
    /// leaves none. With toggle, the slot that is already the active one is cleared instead.
    /// </summary>
    public void SetActiveSlot(SelectionType type, int slot, bool toggle)
    {
        int current;
        if (!m_activeSlots.TryGetValue(type, out current))
        {
            current = -1;
        }
        if (toggle && slot == current)
        {
            slot = -1;
        }
        showSelection(type, current, false);
        m_activeSlots[type] = slot;
        showSelection(type, slot, true);
    }

    /// <summary>
    /// The box around the slots' backgrounds in the world; empty at the grid when it has none.
    /// </summary>
    public Bounds WorldBounds()
    {
        if (Capacity == 0)
        {
            return new Bounds(transform.position, Vector3.zero);
        }
        Bounds bounds = m_slots[0].Background.DrawableWorldBounds();
        for (int i = 1; i < Capacity; i++)
        {
            bounds.Encapsulate(m_slots[i].Background.DrawableWorldBounds());
        }
        return bounds;
    }

    /// <summary>
    /// The active slot whose background the camera sees at the screen point, or null.
    /// </summary>
    public InventorySlot FindSlot(Camera camera, Vector3 screenPoint)
    {
        for (int i = 0; i < Capacity; i++)
        {
            float depth;
            if (m_slots[i].gameObject.activeInHierarchy && m_slots[i].Background.HitScreenPoint(camera, screenPoint, out depth))
            {
                return m_slots[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Moves the actor to the slot's place in the bound inventory; equipment put into an
    /// equipment inventory is equipped there, and says so over its wearer. False when the slot is
    /// not empty, the inventory doesn't take the actor's kind or the move fails.
    /// </summary>
    public bool MoveActorToSlot(Actor actor, InventorySlot slot)
    {
        int index = IndexOf(slot);
        if (BoundInventory == null || index < 0 || slot.GetBoundActor() != null || !BoundInventory.Takes(actor))
        {
            return false;
        }
        if (!actor.ChangeInventoryLocation(new InventoryLocation(BoundInventory, index)))
        {
            return false;
        }
        Equipment equipment = actor as Equipment;
        if (equipment != null && BoundInventory.Prototype.IsEquipment && !equipment.IsEquipped && equipment.Equip(true, Equipment.EquipOption.None))
        {
            FloatyManager.Instance.NewText(BoundInventory.Owner, FloatyManager.TextId.Equipped);
        }
        return true;
    }

    /// <summary>
    /// Where Bind shows the actor; invalid to leave it out.
    /// </summary>
    protected virtual InventoryLocation getLocationToBind(Actor actor)
    {
        return actor.InventoryLocation;
    }

    /// <summary>
    /// Where the grid shows an actor that came into its inventory while bound.
    /// </summary>
    protected virtual InventoryLocation getBoundLocation(Actor actor)
    {
        return actor.InventoryLocation;
    }

    /// <summary>
    /// Told by the actor when its inventory location changed: the grid of the inventory it left
    /// lets it go and the grid of the one it is in shows it.
    /// </summary>
    internal static void OnActorMoved(Actor actor, InventoryLocation prevInvLoc)
    {
        if (prevInvLoc.Inventory != null && prevInvLoc.Inventory.InventoryGrid != null)
        {
            InventoryGrid previous = prevInvLoc.Inventory.InventoryGrid;
            for (int i = 0; i < previous.Capacity; i++)
            {
                if (previous.m_slots[i].GetBoundActor() == actor)
                {
                    previous.m_slots[i].Bind(null);
                }
            }
        }
        Inventory inventory = actor.InventoryLocation.Inventory;
        if (inventory != null && inventory.InventoryGrid != null)
        {
            InventoryLocation invLoc = inventory.InventoryGrid.getBoundLocation(actor);
            if (invLoc.IsValid())
            {
                inventory.InventoryGrid.bindActor(actor, invLoc.Slot);
            }
        }
    }

    private void bindActor(Actor actor, int slot)
    {
        actor.gameObject.SetActive(true);
        InventorySlot inventorySlot = GetInventorySlot(slot);
        if (inventorySlot != null)
        {
            inventorySlot.Bind(actor);
        }
    }

    private void showSelection(SelectionType type, int slot, bool selected)
    {
        InventorySlot inventorySlot = GetInventorySlot(slot);
        if (inventorySlot != null)
        {
            inventorySlot.ShowSelection(type, selected);
        }
    }
}
