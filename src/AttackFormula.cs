/*
 * Sums AttackBase and AttackBonus for the damage type in param0. When that type has an attribute
 * property definition, the sum is scaled by the owner's attribute damage multiplier.
 */
using AssemblyCSharp;
using UnityEngine;

public class AttackFormula : Formula
{
	public override bool Evaluate (PropertyCollection collection, out PropertyCollection.PropertyValue value,
	                               PropertyParam param0, PropertyParam param1)
	{
		bool hasAttackBase = false;
		value = new PropertyCollection.PropertyValue();
		value.Float = 0f;
		float attackBase;
		if (collection.TryGetFloat(out attackBase, Property.AttackBase, param0))
		{
			value.Float = attackBase;
			hasAttackBase = true;
		}
		
		float attackBonus;
		if (collection.TryGetFloat(out attackBonus, Property.AttackBonus, param0))
		{
			value.Float = value.Float + attackBonus;
			hasAttackBase = true;
		}

		DamageType damageType = param0.Prefab as DamageType;
		if (damageType == null)
		{
			// Without a damage type, the unscaled sum is still returned along with its found flag.
			Debug.LogError("Expected damage type prefab " + param0);
		}
		else if (damageType.AttributePropertyDef != null)
		{
			ProgressionManager pman = ProgressionManager.Instance;
			float attribMultiplier = pman.GetAttribDamageMultiplier(collection.Owner);
			value.Float *= attribMultiplier;
		}
		
		// Found when either term exists; the scaling has no effect on this flag.
		return (hasAttackBase);
	}
}
