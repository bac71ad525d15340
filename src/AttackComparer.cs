/*
 * Compares attack values in one of two ways. When param0 names a damage type, it uses the normal
 * comparer path for that one type. Otherwise it compares totals summed over every damage type. On
 * the total path, each per-type value is rounded before summing when RoundFloatsToInt is set. The
 * two sums are then compared and reported to the callback with the definition's summary icon,
 * while per-type results use the damage type's own icon.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

public class AttackComparer : PropertyComparer
{
	public override Comparison Compare (PropertyDefinition propertyDef,
									 PropertyCollection collectionA, PropertyCollection collectionB,
									 PropertyParam param0, PropertyParam param1,
									 CompareFlag flags = CompareFlag.None,
									 ResultCallback callback = null)
	{
		// if a specific damage type was specified, then process that normally
		if (param0.Prefab as DamageType != null)
		{
			return (base.Compare (propertyDef, collectionA, collectionB, param0, param1, flags, callback));
		}

		// otherwise accummulate totals and return a Compare value based off of the sums
		float totalA = 0f;
		float totalB = 0f;
		List<DamageType> damageTypePrefabs = CombatManager.Instance.AllDamageTypePrefabs;
		if (damageTypePrefabs != null)
		{
			for (int i = 0; i < damageTypePrefabs.Count; i++)
			{
				DamageType damagePrefab = damageTypePrefabs[i];
				float valueA;
				float valueB;

				bool hasA = collectionA.TryGetFloat(out valueA, propertyDef.Enum,
				                                    new PropertyParam(damagePrefab));
				bool hasB = collectionB.TryGetFloat(out valueB, propertyDef.Enum,
				                                    new PropertyParam(damagePrefab));
				// Rounding happens per type before adding, so 1.4 and 1.4 sum to 2, not 3.
				preProcessFloatValue(ref valueA, flags);
				preProcessFloatValue(ref valueB, flags);
				
				if (hasA)
				{
					totalA += valueA;
				}

				if (hasB)
				{
					totalB += valueB;
				}
			}
		}

		// Here presence is judged by the sums: a side counts as missing when its total is zero,
		// not when no type was found.
		if (totalA == 0 && totalB == 0)
		{
			return Comparison.Invalid;
		}

		if (RequiredInBoth)
		{
			if (totalA == 0 || totalB == 0)
			{
				return Comparison.Invalid;
			}
		}

		PropertyCollection.PropertyValue valueFrombaseA = new PropertyCollection.PropertyValue();
		valueFrombaseA.Float = totalA;
		PropertyCollection.PropertyValue valueFrombaseB = new PropertyCollection.PropertyValue();
		valueFrombaseB.Float = totalB;
		// Both sides are passed as present, so LowerValuesAreBetter still applies; totals of 5 and
		// 3 give Higher, or Lower when that flag is set.
		Comparison result = compareValue(true, valueFrombaseA.Float, true, valueFrombaseB.Float);
		if (callback != null)
		{
			callback(propertyDef, (totalA > 0f), (totalB > 0f), result, valueFrombaseA, valueFrombaseB,
			         propertyDef.IconSummaryPrefab);
		}
		return result;
	}

	protected override PropertyIcon getPropertyIconPrefab (PropertyDefinition propertyDef,
	                                                       PropertyParam param0, PropertyParam param1)
	{
		DamageType damageType = param0.Prefab as DamageType;
		if (damageType != null)
		{
			// Returns null when param0 has no damage type, where the base class would instead fall
			// back to the definition's icons.
			return (damageType.PropertyIconPrefab);
		}
		return (null);
	}
}
