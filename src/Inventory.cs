using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Numbered slots of one actor (its Owner) holding other actors, made from an InventoryPrototype.
/// Being in an inventory says who holds an actor; whether it also stands on a map is separate
/// (followers and summoned actors do both).
/// </summary>
public class Inventory
{
    public enum Id
    {
        Invalid = 0,
        General1,
        General2,
        Trash,
        TransferGeneral01,
        TransferGeneral02,
        Neck,
        HandArmor,
        Head,
        Body,
        Feet,
        Finger,
        HandWeapon,
        Shortcut,
        Goods,
        EnchantmentModifierTarget,
        Followers,
        FollowerRoster,
        AreaKey,
    }

    /// <summary>
    /// Which inventories of a collection a count looks in.
    /// </summary>
    public enum Filter
    {
        None,
        /// <summary>
        /// Only inventories whose prototype is OnPerson.
        /// </summary>
        OnPerson,
    }

    [System.Flags]
    public enum EnumerateOption
    {
        None = 0,
        /// <summary>
        /// Only equipment that is equipped.
        /// </summary>
        EquippedActors = 1 << 0,
    }

    [System.Flags]
    public enum FindLocationOption
    {
        None = 0,
        /// <summary>
        /// The actor is picked up: only inventories carried on the person that hold no equipment
        /// take it.
        /// </summary>
        IsPickupOperation = 1 << 0,
    }

    /// <summary>
    /// Picks the actors an enumeration or count takes in.
    /// </summary>
    public delegate bool ActorFilter(Actor actor);

    private List<Actor> m_slots = new List<Actor>();

    public Inventory(InventoryPrototype prototype, Actor owner)
    {
        Prototype = prototype;
        Owner = owner;
        for (int i = 0; i < prototype.Capacity; i++)
        {
            m_slots.Add(null);
        }
    }

    public InventoryPrototype Prototype { get; private set; }

    /// <summary>
    /// The actor whose inventory this is.
    /// </summary>
    public Actor Owner { get; private set; }

    /// <summary>
    /// The grid showing this inventory; null when none does.
    /// </summary>
    public InventoryGrid InventoryGrid { get; internal set; }

    public bool IsBoundToGrid { get { return InventoryGrid != null; } }

    public int ActorCount
    {
        get
        {
            int count = 0;
            foreach (Actor actor in m_slots)
            {
                if (actor != null)
                {
                    ++count;
                }
            }
            return count;
        }
    }

    public override string ToString()
    {
        return string.Format("Inventory({0} of {1})", Prototype.Id, Owner);
    }

    /// <summary>
    /// True when the actor is of the kind the prototype names, or the prototype names none.
    /// </summary>
    public bool Takes(Actor actor)
    {
        return Prototype.ActorClassPrefab == null || actor.IsA(Prototype.ActorClassPrefab);
    }

    /// <summary>
    /// The actor in the slot, or null.
    /// </summary>
    public Actor GetActor(int slot)
    {
        if (slot < 0 || slot >= m_slots.Count)
        {
            return null;
        }
        return m_slots[slot];
    }

    /// <summary>
    /// Free slots; int.MaxValue for a prototype with no capacity limit.
    /// </summary>
    public int RemainingCapacity()
    {
        if (Prototype.Capacity <= 0)
        {
            return int.MaxValue;
        }
        return Prototype.Capacity - ActorCount;
    }

    /// <summary>
    /// Takes the actor into the slot, or with slot -1 into the first free one, out of any other
    /// inventory it was in; a move between slots of this inventory keeps it equipped. With
    /// allowStacking an item joins a stack of items from the same prefab (in that slot, or with -1
    /// in any) when the whole quantity fits under its InventoryLimit, and is destroyed. Returns
    /// the actor that now holds it: itself or the stack; null, with an error, when the inventory
    /// doesn't take its kind, the slot is taken or the inventory is full.
    /// </summary>
    public Actor Add(Actor actor, int slot, bool allowStacking)
    {
        if (actor == null)
        {
            Debug.LogError("No actor to add to " + this);
            return null;
        }
        for (Actor container = Owner; container != null; container = (container.InventoryLocation.Inventory != null) ? container.InventoryLocation.Inventory.Owner : null)
        {
            if (container == actor)
            {
                Debug.LogError("Actor " + actor + " cannot go into its own " + this);
                return null;
            }
        }
        if (!Takes(actor))
        {
            Debug.LogError(this + " doesn't take " + actor);
            return null;
        }

        if (allowStacking)
        {
            Actor stack = findStack(actor, slot);
            if (stack != null)
            {
                int quantity = stack.Properties.GetInt(Property.Quantity) + actor.Properties.GetInt(Property.Quantity);
                stack.Properties.SetInt(Property.Quantity, quantity);
                actor.Destroy();
                Owner.OnInventoryChanged(stack, Actor.InventoryChange.Added);
                return stack;
            }
        }

        InventoryLocation prevInvLoc = actor.InventoryLocation;
        if (prevInvLoc.Inventory == this && (slot < 0 || slot == prevInvLoc.Slot))
        {
            return actor;
        }
        if (slot < 0)
        {
            slot = FindFreeSlot();
            if (slot < 0)
            {
                Debug.LogError("No free slot in " + this + " for " + actor);
                return null;
            }
        }
        else if (Prototype.Capacity > 0 && slot >= Prototype.Capacity)
        {
            Debug.LogError("Slot " + slot + " is outside " + this);
            return null;
        }
        else if (GetActor(slot) != null)
        {
            Debug.LogError("Slot " + slot + " of " + this + " already holds " + GetActor(slot));
            return null;
        }

        while (m_slots.Count <= slot)
        {
            m_slots.Add(null);
        }
        InventoryLocation invLoc = new InventoryLocation(this, slot);
        if (prevInvLoc.Inventory == this)
        {
            // A move between slots keeps the actor in, and equipped if it was.
            m_slots[prevInvLoc.Slot] = null;
            m_slots[slot] = actor;
            actor.SetInventoryLocation(invLoc);
            return actor;
        }
        if (prevInvLoc.Inventory != null)
        {
            prevInvLoc.Inventory.Remove(actor);
        }
        m_slots[slot] = actor;
        actor.SetInventoryLocation(invLoc);
        actor.OnAddedToInventory(invLoc);
        Owner.OnInventoryChanged(actor, Actor.InventoryChange.Added);
        return actor;
    }

    /// <summary>
    /// Lets the actor go: equipment is unequipped first, and the actor is left in no inventory.
    /// </summary>
    internal bool Remove(Actor actor)
    {
        InventoryLocation invLoc = actor.InventoryLocation;
        if (invLoc.Inventory != this || GetActor(invLoc.Slot) != actor)
        {
            Debug.LogError("Actor " + actor + " is not in " + this);
            return false;
        }
        Equipment equipment = actor as Equipment;
        if (equipment != null && equipment.IsEquipped)
        {
            equipment.Equip(false, Equipment.EquipOption.None);
        }
        m_slots[invLoc.Slot] = null;
        actor.SetInventoryLocation(InventoryLocation.Invalid);
        actor.OnRemovedFromInventory(invLoc);
        Owner.OnInventoryChanged(actor, Actor.InventoryChange.Removed);
        return true;
    }

    /// <summary>
    /// The actors in slot order, as a copy, so the inventory may change while it is walked.
    /// </summary>
    public IEnumerable<Actor> EnumerateActors(EnumerateOption option = EnumerateOption.None, ActorFilter filter = null)
    {
        List<Actor> actors = new List<Actor>();
        foreach (Actor actor in m_slots)
        {
            if (actor == null)
            {
                continue;
            }
            if ((option & EnumerateOption.EquippedActors) != 0)
            {
                Equipment equipment = actor as Equipment;
                if (equipment == null || !equipment.IsEquipped)
                {
                    continue;
                }
            }
            if (filter != null && !filter(actor))
            {
                continue;
            }
            actors.Add(actor);
        }
        return actors;
    }

    /// <summary>
    /// How many of the prefab's actors the inventory holds, counting each stack's Quantity.
    /// </summary>
    public int GetCountOfType(Actor prefab, ActorFilter filter = null)
    {
        int count = 0;
        foreach (Actor actor in m_slots)
        {
            if (actor != null && actor.ParentPrefab == prefab && (filter == null || filter(actor)))
            {
                count += actor.Properties.GetInt(Property.Quantity);
            }
        }
        return count;
    }

    /// <summary>
    /// How many actors of the class (or a class below it) the inventory holds, counting each
    /// stack's Quantity.
    /// </summary>
    public int GetCountOfClass(ActorClass actorClass)
    {
        int count = 0;
        foreach (Actor actor in m_slots)
        {
            if (actor != null && actor.IsA(actorClass))
            {
                count += actor.Properties.GetInt(Property.Quantity);
            }
        }
        return count;
    }

    /// <summary>
    /// Takes up to count of the prefab's actors out of play, in slot order: a stack with more
    /// than needed loses Quantity, any other is destroyed. Returns how many went.
    /// </summary>
    public int DestroyCountOfType(Actor prefab, int count)
    {
        int destroyed = 0;
        foreach (Actor actor in EnumerateActors())
        {
            if (destroyed >= count)
            {
                break;
            }
            if (actor.ParentPrefab != prefab)
            {
                continue;
            }
            int quantity = actor.Properties.GetInt(Property.Quantity);
            int needed = count - destroyed;
            if (quantity > needed)
            {
                actor.Properties.SetInt(Property.Quantity, quantity - needed);
                destroyed += needed;
            }
            else
            {
                actor.Destroy();
                destroyed += quantity;
            }
        }
        return destroyed;
    }

    public void DestroyContents()
    {
        foreach (Actor actor in EnumerateActors())
        {
            actor.Destroy();
        }
    }

    /// <summary>
    /// The first empty slot; the next new one when there is no capacity limit; -1 when full.
    /// </summary>
    internal int FindFreeSlot()
    {
        for (int i = 0; i < m_slots.Count; i++)
        {
            if (m_slots[i] == null)
            {
                return i;
            }
        }
        return (Prototype.Capacity > 0) ? -1 : m_slots.Count;
    }

    /// <summary>
    /// A stack the actor can join whole: an item, not equipment, from the same prefab, in the slot
    /// (any slot for -1). Null when there is none.
    /// </summary>
    private Actor findStack(Actor actor, int slot)
    {
        Item item = actor as Item;
        if (item == null || item is Equipment || item.ParentPrefab == null)
        {
            return null;
        }
        int quantity = item.Properties.GetInt(Property.Quantity);
        for (int i = 0; i < m_slots.Count; i++)
        {
            if (slot >= 0 && i != slot)
            {
                continue;
            }
            Actor stack = m_slots[i];
            if (stack == null || stack == actor || stack.ParentPrefab != item.ParentPrefab)
            {
                continue;
            }
            if (item.InventoryLimit <= 0 || stack.Properties.GetInt(Property.Quantity) + quantity <= item.InventoryLimit)
            {
                return stack;
            }
        }
        return null;
    }

    /// <summary>
    /// Layout: the number of saved actors, then for each its slot, whether it is equipped, and
    /// the actor. Actors not Saved are left out. On read each is put back in its slot and
    /// equipped again.
    /// </summary>
    public bool Transfer(Archive archive)
    {
        List<Actor> saved = new List<Actor>();
        if (archive.IsWrite())
        {
            foreach (Actor actor in m_slots)
            {
                if (actor != null && actor.Saved)
                {
                    saved.Add(actor);
                }
            }
        }

        int count = saved.Count;
        archive.TransferInt(ref count);
        for (int i = 0; i < count; i++)
        {
            Actor actor = archive.IsWrite() ? saved[i] : null;
            Equipment equipment = actor as Equipment;
            int slot = archive.IsWrite() ? actor.InventoryLocation.Slot : -1;
            bool equipped = equipment != null && equipment.IsEquipped;
            archive.TransferInt(ref slot);
            archive.TransferBool(ref equipped);
            if (!Actor.TransferToFromArchive(ref actor, archive))
            {
                return false;
            }
            if (archive.IsRead())
            {
                if (Add(actor, slot, false) != actor)
                {
                    actor.Destroy();
                    return false;
                }
                equipment = actor as Equipment;
                if (equipped && (equipment == null || !equipment.Equip(true, Equipment.EquipOption.IgnoreRequirements | Equipment.EquipOption.IgnoreSwitchingItem)))
                {
                    Debug.LogError("Unable to equip loaded " + actor + " in " + this);
                    return false;
                }
            }
        }
        return true;
    }
}
