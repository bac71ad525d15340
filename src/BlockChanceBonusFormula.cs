/*
 * Scales BlockChanceBonusPercent by the collection's Variance, so 10 times 1.5 gives 15. Without
 * the percent, nothing is found.
 */
using AssemblyCSharp;
using UnityEngine;

public class BlockChanceBonusFormula : Formula
{
	public override bool Evaluate (PropertyCollection collection, out PropertyCollection.PropertyValue value,
	                               PropertyParam param0, PropertyParam param1)
	{
		value = new PropertyCollection.PropertyValue();
		float blockChanceBonusPercent;
		if (collection.TryGetFloat(out blockChanceBonusPercent, Property.BlockChanceBonusPercent, param0, param1))
		{
			float variance = collection.Variance;
			value.Float = blockChanceBonusPercent * variance;
			return (true);
		}
		return (false);
	}
}
