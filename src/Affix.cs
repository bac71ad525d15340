using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// One affix of an owner: its prototype's values, rolled, in the owner's properties. The rolls
/// come from the affix's own seed, so applying it again, as a load does, gives the same values.
/// </summary>
public class Affix
{
    private IAffixOwner m_owner;

    public Affix(AffixPrototype prototype, int seed, IAffixOwner owner)
    {
        Prototype = prototype;
        Seed = seed;
        m_owner = owner;
    }

    public AffixPrototype Prototype { get; private set; }

    public int Seed { get; private set; }

    /// <summary>
    /// Sets the rolled values in the owner's properties; false when one can't be set.
    /// </summary>
    internal bool Apply()
    {
        System.Random rand = new System.Random(Seed);
        bool success = true;
        foreach (PropertyInitialValue value in Prototype.PropertyInitialValues)
        {
            float rolled;
            if (!value.Instance(m_owner.Properties, rand, out rolled, PropertyInitialValue.RangeMultiplierInvalid))
            {
                Debug.LogErrorFormat("Unable to apply {0} of affix {1} to {2}", value, Prototype, m_owner);
                success = false;
            }
        }
        return success;
    }

    /// <summary>
    /// Takes the affix's values out of the owner's properties.
    /// </summary>
    internal void Remove()
    {
        foreach (PropertyInitialValue value in Prototype.PropertyInitialValues)
        {
            value.RemoveFrom(m_owner.Properties);
        }
    }
}
