/*
 * Gives the base damage at the collection's rank times DefenseBonusOfRank for param0, so 20 times
 * 0.25 gives 5. Both inputs must be found, otherwise it returns false.
 */
using UnityEngine;
using AssemblyCSharp;

public class DefenseBonusFormula : Formula
{
	public override bool Evaluate (PropertyCollection collection, out PropertyCollection.PropertyValue value,
	                               PropertyParam param0, PropertyParam param1)
	{
		value = new PropertyCollection.PropertyValue();
		int rank;
		if (collection.TryGetInt(out rank, Property.Rank))
		{
			float defenseRankPercent;
			if (collection.TryGetFloat(out defenseRankPercent, Property.DefenseBonusOfRank, param0))
			{
				ProgressionManager pman = ProgressionManager.Instance;
				float baseAmt = pman.GetDamageAtRank(rank, 1.0f);
				value.Float = baseAmt * defenseRankPercent;
				return true;
			}
		}
		return false;
	}
}
