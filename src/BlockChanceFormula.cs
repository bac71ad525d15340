/*
 * Adds BlockChanceBaseOfRank and BlockChanceBonus, ignoring both params. The value counts as found
 * when either term exists.
 */
using AssemblyCSharp;

public class BlockChanceFormula : Formula
{
	public override bool Evaluate (PropertyCollection collection, out PropertyCollection.PropertyValue value,
	                               PropertyParam param0, PropertyParam param1)
	{
		value = new PropertyCollection.PropertyValue();
		bool valueFound = false;
		float blockChanceBase;
		if (collection.TryGetFloat(out blockChanceBase, Property.BlockChanceBaseOfRank))
		{
			value.Float = blockChanceBase;
			valueFound = true;
		}
		float blockChanceBonus;
		if (collection.TryGetFloat(out blockChanceBonus, Property.BlockChanceBonus))
		{
			value.Float = value.Float + blockChanceBonus;
			valueFound = true;
		}
		return (valueFound);
	}
}
