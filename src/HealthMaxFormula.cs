/*
 * Derives maximum health from Rank in a fixed order. The rank-based health is scaled by the
 * actor's quality and combat multipliers, HealthBonus is added, and the owner's attribute
 * multiplier from ProgressionManager is applied last. Owners that are not actors skip the quality
 * and combat step. A missing or non-positive rank yields false.
 */
using AssemblyCSharp;

public class HealthMaxFormula : Formula
{
	public override bool Evaluate(PropertyCollection collection, out PropertyCollection.PropertyValue value, PropertyParam param0, PropertyParam param1)
	{
		value = new PropertyCollection.PropertyValue();

		ProgressionManager progressionManager = ProgressionManager.Instance;
		int rank;
		if (collection.TryGetInt(out rank, Property.Rank))
		{
			if (0 < rank)
			{
				value.Float = progressionManager.CalculateHealthByRank(rank);
				float multiplier = 1.0f;
				Actor actor = collection.Owner as Actor;
				if (actor != null)
				{
					CombatQuality quality = actor.QualityPrefab as CombatQuality;
					if (quality != null)
					{
						multiplier *= quality.HealthMaxMultiplier;
					}

					if (actor.Combat != null)
					{
						// OneHealth overrides the base value and discards any quality multiplier,
						// so the value is exactly 1 before the bonus and attribute steps.
						if (actor.Combat.OneHealth)
						{
							value.Float = 1.0f;
							multiplier = 1.0f;
						}
						else
						{
							multiplier *= actor.Combat.HealthMaxMultiplier;
						}
					}

				}
				// Example: a base of 100, quality 1.5 and combat 2 give 300; a HealthBonus of 20
				// makes 320, and then the attribute multiplier scales that sum.
				value.Float *= multiplier;
				float healthBonus;
				if (collection.TryGetFloat(out healthBonus, Property.HealthBonus))
				{
					value.Float += healthBonus;
				}

				float maxHealthMulti = ProgressionManager.Instance.GetAttribMaxHealthMultiplier(collection.Owner);
				value.Float *= maxHealthMulti;

				return true;
			}
			else
			{
				UnityEngine.Debug.LogError("Zero rank for health max formula");
			}
		}

		return false;
	}
}
