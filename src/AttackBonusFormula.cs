/*
 * Computes an attack bonus from two optional parts. The first is a fraction of the base damage at
 * the collection's rank. The second is a fraction of the AttackBase summed over every damage type.
 * Each part adds to the value only when its inputs are found, and the result counts as found if
 * either part applied.
 */
using System.Collections.Generic;
using AssemblyCSharp;

public class AttackBonusFormula : Formula
{
	public override bool Evaluate (PropertyCollection collection, out PropertyCollection.PropertyValue value,
	                               PropertyParam param0, PropertyParam param1)
	{
		value = new PropertyCollection.PropertyValue();
		
		bool valueFound = false;
		value.Float = 0f;

		float attackBonusOfRank;
		if (collection.TryGetFloat(out attackBonusOfRank, Property.AttackBonusOfRank, param0))
		{
			// need to retrieve current amount of damage from owner's rank
			int rank;
			if (collection.TryGetInt(out rank, Property.Rank))
			{
				ProgressionManager pman = ProgressionManager.Instance;
				float baseDamage = pman.GetDamageAtRank(rank, 1.0f);
				// Example: a rank damage of 20 and an AttackBonusOfRank of 0.1 add 2.
				value.Float += baseDamage * attackBonusOfRank;
				valueFound = true;
			}
		}

		float attackBonusOfAttackBaseAllTypes;
		// Only a positive ratio triggers the per-type sum; a zero or negative ratio skips this
		// part entirely.
		if (collection.TryGetFloat(out attackBonusOfAttackBaseAllTypes, Property.AttackBonusOfAttackBaseAllTypes, param0) &&
		    attackBonusOfAttackBaseAllTypes > 0f)
		{
			float accumulatedBaseValue = 0f;
			List<DamageType> allTypes = CombatManager.Instance.AllDamageTypePrefabs;
			for (int i = 0, numTypes = allTypes.Count; i < numTypes; i++)
			{
				DamageType damageType = allTypes[i];
				float damageValue = 0f;
				if (collection.TryGetFloat(out damageValue, Property.AttackBase, new PropertyParam(damageType)))
				{
					accumulatedBaseValue += damageValue;
				}
			}
			// Example: AttackBase values of 4 and 6 with a ratio of 0.5 add 5, while a zero sum
			// leaves the value unchanged.
			if (accumulatedBaseValue > 0f)
			{
				value.Float += attackBonusOfAttackBaseAllTypes * accumulatedBaseValue;
				valueFound = true;
			}
		}
		
		return (valueFound);
	}
}
