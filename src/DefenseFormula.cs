/*
 * Adds DefenseBase and DefenseBonus, ignoring both params. A missing term counts as zero, and the
 * value counts as found when either term exists.
 */
using AssemblyCSharp;

public class DefenseFormula : Formula
{
	public override bool Evaluate (PropertyCollection collection, out PropertyCollection.PropertyValue value,
	                               PropertyParam param0, PropertyParam param1)
	{
		value = new PropertyCollection.PropertyValue();
		value.Float = 0f;
		bool valueFound = false;
		float defenseBase;
		if (collection.TryGetFloat(out defenseBase, Property.DefenseBase))
		{
			value.Float = defenseBase;
			valueFound = true;
		}
		float defenseBonus;
		if (collection.TryGetFloat(out defenseBonus, Property.DefenseBonus))
		{
			value.Float = value.Float + defenseBonus;
			valueFound = true;
		}
		return (valueFound);
	}
}
