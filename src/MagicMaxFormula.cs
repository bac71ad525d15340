/*
 * Returns the rank value from ProgressionManager.CalculateHealthByRank plus MagicBonus when that
 * property is present. An absent MagicBonus leaves just the rank value, while a missing or
 * non-positive Rank logs and returns false.
 */
using AssemblyCSharp;

public class MagicMaxFormula : Formula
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
				float magicBonus;
				if (collection.TryGetFloat(out magicBonus, Property.MagicBonus))
				{
					value.Float += magicBonus;
				}

				return true;
			}
			else
			{
				UnityEngine.Debug.LogError("Zero rank for magic max formula");
			}
		}

		return false;
	}
}
