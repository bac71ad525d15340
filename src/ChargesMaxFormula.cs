/*
 * Adds ChargesMaxBase and ChargesMaxBonus for param0, with a missing term counting as zero. The
 * value counts as found when either term exists.
 */
using AssemblyCSharp;

public class ChargesMaxFormula : Formula
{
	public override bool Evaluate (PropertyCollection collection, out PropertyCollection.PropertyValue value,
	                               PropertyParam param0, PropertyParam param1)
	{
		bool valueFound = false;
		value = new PropertyCollection.PropertyValue();
		value.Int = 0;
		int chargesMaxBase;
		if (collection.TryGetInt(out chargesMaxBase, Property.ChargesMaxBase, param0))
		{
			value.Int = chargesMaxBase;
			valueFound = true;
		}
		int chargesMaxBonus;
		if (collection.TryGetInt(out chargesMaxBonus, Property.ChargesMaxBonus, param0))
		{
			value.Int = value.Int + chargesMaxBonus;
			valueFound = true;
		}
		return (valueFound);
	}
}
