using System.Collections.Generic;
using AssemblyCSharp;

/// <summary>
/// Authored data of one affix: the property values an agent that gets it is given, each rolled
/// within its range.
/// </summary>
public class AffixPrototype : PropertyKeyComponent
{
    public List<PropertyInitialValue> PropertyInitialValues = new List<PropertyInitialValue>();

    /// <summary>
    /// The lowest base rank an agent can get the affix at.
    /// </summary>
    public int RankMin;

    public override PropertyKeyComponentGroup.Enum PropertyGroupEnum
    {
        get { return PropertyKeyComponentGroup.Enum.Affix; }
    }
}
