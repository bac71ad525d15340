/*
 * Produces a float by multiplying the rank value from ProgressionManager.CalculateHealthByRank by
 * MagicBonusOfRank. It returns false when either value is missing or the rank is not positive.
 */
using AssemblyCSharp;

public class MagicBonusFormula : Formula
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
				float magicOfRank = progressionManager.CalculateHealthByRank(rank);

				float magicBonusPercentOfRank;
				if (collection.TryGetFloat(out magicBonusPercentOfRank, Property.MagicBonusOfRank))
				{
					// The factor is applied as it stands, with no division by 100: a rank value of
					// 200 and a factor of 0.25 give 50.
					value.Float = magicOfRank * magicBonusPercentOfRank;
					return true;
				}
			}
			else
			{
				UnityEngine.Debug.LogError("Zero rank for magic bonus forumla");
			}
		}

		return false;
	}
}
