/*
 * Sums SeekTargetCountBase and SeekTargetCountBonus into an int. Only the base is required;
 * without it the formula returns false and a default value.
 */
using AssemblyCSharp;

public class SeekTargetCountFormula : Formula
{
	public override bool Evaluate(PropertyCollection collection, out PropertyCollection.PropertyValue value, PropertyParam param0, PropertyParam param1)
	{
		value = new PropertyCollection.PropertyValue();

		int seekTargetCountBase;
		if (collection.TryGetInt(out seekTargetCountBase, Property.SeekTargetCountBase))
		{
			int seekTargetCountBonus = collection.GetInt(Property.SeekTargetCountBonus); 
			value.Int = seekTargetCountBase + seekTargetCountBonus;

			return true;
		}

		return false;
	}
}
