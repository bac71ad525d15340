using AssemblyCSharp;

/// <summary>
/// A kind of damage (melee, fire, ...); attack and defense values are kept per damage type.
/// </summary>
public class DamageType : PropertyKeyComponent
{
    public PropertyIcon PropertyIconPrefab;
    /// <summary>
    /// The attribute that scales this type's damage, or null when none does.
    /// </summary>
    public PropertyDefinition AttributePropertyDef;

    public override PropertyKeyComponentGroup.Enum PropertyGroupEnum
    {
        get { return PropertyKeyComponentGroup.Enum.DamageType; }
    }
}
