/*
 * Weapon property collection that treats a zero RankBase as absent, and for magic weapons adds the
 * wielder's spell family rank bonus to RankBonusEquipment.
 */
using System;

namespace AssemblyCSharp
{
	public class WeaponPropertyCollection : EquipmentPropertyCollection
	{
		private Weapon m_weapon;
		
		public WeaponPropertyCollection(Weapon weapon) : base(weapon)
		{
			m_weapon = weapon;
		}

		protected override bool retrieveValueInt(out int value, PropertyDefinition propertyDef,
			int propertyKey, PropertyParam param0, PropertyParam param1)
		{
			switch (propertyDef.Enum)
			{
			case Property.RankBase:
				// A stored zero counts as not found, so callers behave as if no rank were set.
				return (base.retrieveValueInt(out value, propertyDef, propertyKey, param0, param1) &&
						value != 0);
				
			case Property.RankBonusEquipment:
			{
				// The found flag is ignored; only the value is kept, as the starting amount.
				base.retrieveValueInt(out value, propertyDef, propertyKey, param0, param1);
				Actor actor = m_weapon.GetUltimateContainer();
				SpellFamily family = m_weapon.ExecuteSkillPrototype.FamilyPrefab as SpellFamily;
				if (family != null && m_weapon.ExecuteSkillPrototype.InteractPriority == Interact.Priority.Magic)
				{
					PropertyParam p0 = new PropertyParam(family);
					int amount = actor.Properties.GetInt(Property.RankBonusSpellFamily, p0);
					// Example: an equipment bonus of 1 plus a family bonus of 2 gives 3, while 0
					// plus 0 returns false.
					value += amount;
				}

				return (value != 0);
			}
			default:
				return base.retrieveValueInt(out value, propertyDef, propertyKey, param0, param1);
			}
		}
	}
}
