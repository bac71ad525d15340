/*
 * Sets maximum shield points to the rank value from ProgressionManager.CalculateHealthByRank,
 * scaled by ShieldPointsMultiplier when that property is present. A missing or non-positive Rank
 * returns false.
 */
using AssemblyCSharp;

public class ShieldPointsMaxFormula : Formula
{
    public override bool Evaluate(PropertyCollection collection, out PropertyCollection.PropertyValue value, PropertyParam param0, PropertyParam param1)
    {
        value = new PropertyCollection.PropertyValue();

        int rank;
        if (collection.TryGetInt(out rank, Property.Rank))
        {
            if (0 < rank)
            {
                value.Float = ProgressionManager.Instance.CalculateHealthByRank(rank);
                float multiplier = 1.0f;
                // TryGetFloat overwrites the 1.0 starting value, so the product is taken only on
                // success: a rank value of 150 and a multiplier of 2 give 300.
                if (collection.TryGetFloat(out multiplier, Property.ShieldPointsMultiplier))
                {
                    value.Float *= multiplier;
                }

                return true;
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("Zero rank for formula {0}", this);
            }
        }

        return false;
    }
}
