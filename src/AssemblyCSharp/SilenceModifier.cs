using UnityEngine;
using AssemblyCSharp;

namespace AssemblyCSharp
{
	/// <summary>
	/// While enabled, records the player's equipped spell and tells equipment in the owner's
	/// inventories that it is silenced. When disabled, re-equips that spell if nothing else is
	/// equipped.
	/// </summary>
	public class SilenceModifier : Modifier
	{
		private Actor.IID m_equippedSpellWhenSilencedId; // needed for player logic

		public SilenceModifier(Modifier parentModifier, ModifierCollection parentCollection, SilenceModifierPrototype prototype, Actor source, int durationInTurns)
			: base(parentModifier, parentCollection, prototype, source, durationInTurns)
		{
			m_equippedSpellWhenSilencedId = Actor.IID.Invalid;
		}

		private void doSilencePlayerLogic(bool enable)
		{
			// Owners that are not players skip the spell bookkeeping but still notify their
			// equipment.
			Player player = Owner as Player;
			if(player != null)
			{
				Inventory shortcutInventory = player.Inventories.GetInventoryById(Inventory.Id.Shortcut);
				if(enable)
				{
					foreach(Actor actor in shortcutInventory.EnumerateActors(Inventory.EnumerateOption.EquippedActors))
					{
						Spell spell = actor as Spell;
						if(spell != null)
						{
							// Only the first equipped spell is kept; any further one is logged as
							// an error and ignored.
							if(m_equippedSpellWhenSilencedId != Actor.IID.Invalid)
							{
								Debug.LogErrorFormat("Found more than one equipped spell. 1) {0}, 2) {1}", ActorManager.Instance.GetActor(m_equippedSpellWhenSilencedId), spell);
							}
							else
							{
								m_equippedSpellWhenSilencedId = spell.Id;
							}
						}
					}
				}
				else if(m_equippedSpellWhenSilencedId != Actor.IID.Invalid)
				{
					Spell previouslyEquippedSpell = ActorManager.Instance.GetActor(m_equippedSpellWhenSilencedId) as Spell;
					// The spell is restored only if this player still ultimately holds it.
					if(previouslyEquippedSpell != null && previouslyEquippedSpell.GetUltimateContainer() == player)
					{
						// if the player is currently in village mode then that means they ended up with no spell
						// equipped so equip the one they had before being silenced
						InventoryLocation invLoc = previouslyEquippedSpell.InventoryLocation;
						if(invLoc.IsValid() && invLoc.Inventory.Prototype.IsEquipment) // is it's in an inventory that can be equipped (this will fail if it's in the bag)
						{
							int numEquippedItems = 0; // Count the number of items currently equipped 
							foreach(Actor actor in shortcutInventory.EnumerateActors(Inventory.EnumerateOption.EquippedActors))
							{
								if(actor != null)
								{
									++numEquippedItems;
								}
							}

							// If the player has not equipped another item then re-equip the one that was silenced.
							// If the item is failing requirements for whatever reason that should be ignored since
							// magic is gone and the player just needs there to be something equipped again.
							if(numEquippedItems == 0)
							{
								previouslyEquippedSpell.Equip(true, Equipment.EquipOption.IgnoreRequirements | Equipment.EquipOption.IgnoreSwitchingItem);
							}
						}
					}
					// Cleared whether or not the spell was re-equipped, so the next enable records
					// afresh.
					m_equippedSpellWhenSilencedId = Actor.IID.Invalid;
				}
			}
		}

		protected override void onModifierEnabled(bool enable)
		{
			Debug.Log(Owner.TranslateDisplayName() + (enable ? " is silenced" : " may cast again"));
			doSilencePlayerLogic(enable);

			// Inform child equipment to raise/lower VillageMode depending
			// on whether the container or container-of-container is silenced.
			InventoryCollection invCollection = Owner.Inventories;
			if(invCollection != null)
			{
				InventoryCollection.EnumerateOption optionsForChildEquipment = InventoryCollection.EnumerateOption.EquipmentInventories;
				foreach(Actor actor in invCollection.EnumerateActors(optionsForChildEquipment))
				{
					Equipment equipment = actor as Equipment;
					if(equipment != null)
					{
						equipment.OnContainerSilenced(enable);
					}
				}
			}

			base.onModifierEnabled(enable);
		}
	}
}
