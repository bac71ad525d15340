using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An inventory grid containing a filtered list of inventory items.
/// </summary>
public class FilteredInventoryGrid : InventoryGrid
{
	public delegate bool FilterCallback(Actor actor);

	private FilterCallback m_filter;
	private int m_nextSlot;
	private Dictionary<Actor, InventoryLocation> m_boundInvLocByActor; // Filtered inventory items and their slots


	/// <summary>
	/// Binds an inventory to this grid with a filter to decide which items should be bound.
	/// </summary>
	public void Bind(Inventory inventory, FilterCallback filter)
	{
		if (inventory == null)
		{
			Debug.LogError("No inventory for filtered inventory grid " + this);
			return;
		}

		// A null filter still binds, and every item is bound unfiltered.
		if (filter == null)
		{
			Debug.LogError("No filter was provied for inventory grid, contents will not be filtered");
		}

		// Reset filtered items for this call
		if (m_boundInvLocByActor == null)
		{
			m_boundInvLocByActor = new Dictionary<Actor, InventoryLocation>();
		}
		else
		{
			// The map is cleared on each call, because Dictionary.Add throws on a duplicate actor.
			m_boundInvLocByActor.Clear();
		}

		// The filter is active only during the inner Bind. Afterward both overrides fall back to
		// base behaviour.
		m_filter   = filter;
		// Accepted items are packed from slot 0 in the order they are accepted. For example, items
		// from slots 3, 7 and 12 become slots 0, 1 and 2.
		m_nextSlot = 0;
		Bind(inventory);
		m_filter = null;
	}

	protected override InventoryLocation getLocationToBind(Actor actor)
	{
		if (m_filter == null)
		{
			// No filter means bind everything
			return base.getLocationToBind(actor);
		}

		if (!m_filter(actor))
		{
			// A rejected actor is left unbound and gets no slot.
			return InventoryLocation.Invalid;
		}

		// Generate an artificial slot for a filtered bind since the items may come from many slots.
		var invLoc = new InventoryLocation(actor.InventoryLocation.Inventory, m_nextSlot++);

		// Cache bind lookup for our own mapping
		m_boundInvLocByActor.Add(actor, invLoc);

		return invLoc;
	}

	protected override InventoryLocation getBoundLocation(Actor actor)
	{
		if (m_filter == null)
		{
			return base.getBoundLocation(actor);
		}

		InventoryLocation invLoc;
		if (m_boundInvLocByActor.TryGetValue(actor, out invLoc))
		{
			return invLoc;
		}

		return InventoryLocation.Invalid;
	}
}
