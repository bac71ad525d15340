using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The inventories of one actor, at most one per prototype, in the order they were added.
/// </summary>
public class InventoryCollection
{
    /// <summary>
    /// Which inventories an enumeration walks; None walks them all, each flag narrows it.
    /// </summary>
    [System.Flags]
    public enum EnumerateOption
    {
        None = 0,
        OnPersonInventories = 1 << 0,
        EquipmentInventories = 1 << 1,
    }

    private List<Inventory> m_inventories = new List<Inventory>();

    public InventoryCollection(Actor owner)
    {
        Owner = owner;
    }

    public Actor Owner { get; private set; }

    public int NumInventories { get { return m_inventories.Count; } }

    public Inventory GetInventoryByIndex(int index)
    {
        if (index < 0 || index >= m_inventories.Count)
        {
            Debug.LogError("No inventory at index " + index + " of " + Owner);
            return null;
        }
        return m_inventories[index];
    }

    /// <summary>
    /// The first inventory whose prototype has the id, or null.
    /// </summary>
    public Inventory GetInventoryById(Inventory.Id id)
    {
        foreach (Inventory inventory in m_inventories)
        {
            if (inventory.Prototype.Id == id)
            {
                return inventory;
            }
        }
        return null;
    }

    /// <summary>
    /// The inventory made from the prototype; with addIfMissing a new empty one is added when there
    /// is none.
    /// </summary>
    public Inventory GetInventoryByPrototype(InventoryPrototype prototype, bool addIfMissing)
    {
        if (prototype == null)
        {
            Debug.LogError("No inventory prototype to find on " + Owner);
            return null;
        }
        foreach (Inventory inventory in m_inventories)
        {
            if (inventory.Prototype == prototype)
            {
                return inventory;
            }
        }
        if (!addIfMissing)
        {
            return null;
        }
        Inventory added = (prototype.Id == Inventory.Id.Shortcut) ? new ShortcutInventory(prototype, Owner) : new Inventory(prototype, Owner);
        m_inventories.Add(added);
        return added;
    }

    /// <summary>
    /// Where the actor can go: the preferred location when it is free, else the first free slot
    /// of an inventory that takes it. Equipment inventories take only equipment, and a pickup goes
    /// only into inventories carried on the person that hold no equipment. Invalid when there is
    /// no room.
    /// </summary>
    public InventoryLocation FindPickupLocation(Actor actor, Inventory.FindLocationOption options, InventoryLocation preferredLocation)
    {
        if (preferredLocation.IsValid() && preferredLocation.Inventory.GetActor(preferredLocation.Slot) == null)
        {
            return preferredLocation;
        }
        bool pickup = (options & Inventory.FindLocationOption.IsPickupOperation) != 0;
        foreach (Inventory inventory in m_inventories)
        {
            InventoryPrototype prototype = inventory.Prototype;
            if (pickup ? (!prototype.OnPerson || prototype.IsEquipment) : (prototype.IsEquipment && !(actor is Equipment)))
            {
                continue;
            }
            int slot = inventory.FindFreeSlot();
            if (slot >= 0)
            {
                return new InventoryLocation(inventory, slot);
            }
        }
        return InventoryLocation.Invalid;
    }

    private bool isIncluded(Inventory inventory, EnumerateOption option)
    {
        if ((option & EnumerateOption.OnPersonInventories) != 0 && !inventory.Prototype.OnPerson)
        {
            return false;
        }
        if ((option & EnumerateOption.EquipmentInventories) != 0 && !inventory.Prototype.IsEquipment)
        {
            return false;
        }
        return true;
    }

    private static EnumerateOption toEnumerateOption(Inventory.Filter filter)
    {
        return (filter == Inventory.Filter.OnPerson) ? EnumerateOption.OnPersonInventories : EnumerateOption.None;
    }

    /// <summary>
    /// The actors of the chosen inventories, inventory by inventory in slot order, as a copy, so
    /// they may move while it is walked.
    /// </summary>
    public IEnumerable<Actor> EnumerateActors(EnumerateOption option, Inventory.EnumerateOption inventoryOption = Inventory.EnumerateOption.None, Inventory.ActorFilter filter = null)
    {
        List<Actor> actors = new List<Actor>();
        foreach (Inventory inventory in m_inventories)
        {
            if (isIncluded(inventory, option))
            {
                actors.AddRange(inventory.EnumerateActors(inventoryOption, filter));
            }
        }
        return actors;
    }

    /// <summary>
    /// How many of the prefab's actors the filtered inventories hold, counting stack quantities.
    /// </summary>
    public int GetCountOfType(Actor prefab, Inventory.Filter filter, Inventory.ActorFilter actorFilter = null)
    {
        EnumerateOption option = toEnumerateOption(filter);
        int count = 0;
        foreach (Inventory inventory in m_inventories)
        {
            if (isIncluded(inventory, option))
            {
                count += inventory.GetCountOfType(prefab, actorFilter);
            }
        }
        return count;
    }

    public int GetCountOfClass(ActorClass actorClass, Inventory.Filter filter)
    {
        EnumerateOption option = toEnumerateOption(filter);
        int count = 0;
        foreach (Inventory inventory in m_inventories)
        {
            if (isIncluded(inventory, option))
            {
                count += inventory.GetCountOfClass(actorClass);
            }
        }
        return count;
    }

    /// <summary>
    /// Takes up to count of the prefab's actors out of the filtered inventories, in inventory
    /// order. Returns how many went.
    /// </summary>
    public int DestroyCountOfType(Actor prefab, int count, Inventory.Filter filter)
    {
        EnumerateOption option = toEnumerateOption(filter);
        int destroyed = 0;
        foreach (Inventory inventory in m_inventories)
        {
            if (destroyed < count && isIncluded(inventory, option))
            {
                destroyed += inventory.DestroyCountOfType(prefab, count - destroyed);
            }
        }
        return destroyed;
    }

    public void DestroyContents()
    {
        foreach (Inventory inventory in m_inventories)
        {
            inventory.DestroyContents();
        }
    }

    /// <summary>
    /// Layout: the number of inventories, then for each its prototype and its contents. On read
    /// each goes into the inventory of that prototype, added when missing.
    /// </summary>
    public bool Transfer(Archive archive)
    {
        int count = m_inventories.Count;
        archive.TransferInt(ref count);
        for (int i = 0; i < count; i++)
        {
            InventoryPrototype prototype = archive.IsWrite() ? m_inventories[i].Prototype : null;
            if (!archive.TransferPrefabReference(ref prototype))
            {
                return false;
            }
            Inventory inventory = archive.IsWrite() ? m_inventories[i] : GetInventoryByPrototype(prototype, true);
            if (!inventory.Transfer(archive))
            {
                Debug.LogError("Unable to transfer " + inventory);
                return false;
            }
        }
        return true;
    }
}
