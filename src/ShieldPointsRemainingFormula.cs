/*
 * Multiplies ShieldPointsMax by ShieldPointsPercentRemaining, using the percentage directly as a
 * factor: 0.25 with a maximum of 200 gives 50. It returns false only when the percentage is
 * absent.
 */
using AssemblyCSharp;

public class ShieldPointsRemainingFormula : Formula
{
    public override bool Evaluate(AssemblyCSharp.PropertyCollection collection, out AssemblyCSharp.PropertyCollection.PropertyValue value, PropertyParam param0, PropertyParam param1)
    {
        value = new AssemblyCSharp.PropertyCollection.PropertyValue();

        float remainingPercent;
        if (collection.TryGetFloat(out remainingPercent, Property.ShieldPointsPercentRemaining))
        {
            float maximum = collection.GetFloat(Property.ShieldPointsMax);
            value.Float = maximum * remainingPercent;

            return true;
        }

        return false;
    }
}
