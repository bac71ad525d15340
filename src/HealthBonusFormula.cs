/*
 * Computes a float bonus as a percentage of the rank-based health from ProgressionManager. It
 * reads Rank and HealthBonusOfRank from the collection, and returns false when either is absent or
 * the rank is not positive.
 */
using AssemblyCSharp;

public class HealthBonusFormula : Formula
{
	public override bool Evaluate(PropertyCollection collection, out PropertyCollection.PropertyValue value, PropertyParam param0, PropertyParam param1)
	{
		value = new PropertyCollection.PropertyValue();

		int rank;
		if (collection.TryGetInt(out rank, Property.Rank))
		{
			if (0 < rank)
			{
				ProgressionManager progressionManager = ProgressionManager.Instance;
				float healthOfRank = progressionManager.CalculateHealthByRank(rank);

				float healthBonusPercentOfRank;
				if (collection.TryGetFloat(out healthBonusPercentOfRank, Property.HealthBonusOfRank))
				{
					// HealthBonusOfRank is treated as a percentage: a rank health of 200 with 25
					// gives 200 * 0.25 = 50.
					value.Float = healthOfRank * (healthBonusPercentOfRank/100.0f);
					return true;
				}
			}
			else
			{
				UnityEngine.Debug.LogError("Zero rank for health bonus formula");
			}
		}

		return false;
	}
}
