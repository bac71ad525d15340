/*
 * Adds AttributePowerBase and AttributePowerBonus for param0 and ignores param1. A missing term
 * counts as zero, and the value counts as found when either term exists.
 */
using AssemblyCSharp;

public class AttributePowerFormula : Formula
{
	public override bool Evaluate (PropertyCollection collection, out PropertyCollection.PropertyValue value,
	                               PropertyParam param0, PropertyParam param1)
	{
		bool hasAttribute = false;
		value = new PropertyCollection.PropertyValue();
		value.Int = 0;
		int attributeBase;
		if (collection.TryGetInt(out attributeBase, Property.AttributePowerBase, param0))
		{
			value.Int = attributeBase;
			hasAttribute = true;
		}
		
		int attributeBonus;
		if (collection.TryGetInt(out attributeBonus, Property.AttributePowerBonus, param0))
		{
			value.Int = value.Int + attributeBonus;
			hasAttribute = true;
		}
		
		return (hasAttribute);
	}
}
