/*
 * Computes Rank as RankBase plus RankBonusEquipment, with the bonus added only for equipment
 * owners, clamped to the IntMin and IntMax of the RankBase definition. It returns false when
 * RankBase is absent.
 */
using AssemblyCSharp;

public class RankFormula : Formula
{
	public override bool Evaluate(PropertyCollection collection, out PropertyCollection.PropertyValue value, PropertyParam param0, PropertyParam param1)
	{
		value = new PropertyCollection.PropertyValue();

		int rankBase;
		if (collection.TryGetInt(out rankBase, Property.RankBase))
		{
			int rankBonus = 0;
			if (collection.Owner as Equipment != null)
			{
				rankBonus = collection.GetInt(Property.RankBonusEquipment);
			}

			PropertyDefinition rankDef = PropertyDefinitionManager.Instance.GetDefinition(Property.RankBase);
			// Example: a base of 9, a bonus of 3 and an IntMax of 10 give 10.
			value.Int = UnityEngine.Mathf.Clamp(rankBase + rankBonus, rankDef.IntMin, rankDef.IntMax);

			return true;
		}

		return false;
	}
}
