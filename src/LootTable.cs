using AssemblyCSharp;

/// <summary>
/// A table of loot an actor or event can give.
/// </summary>
public class LootTable : PropertyKeyComponent
{
    public override PropertyKeyComponentGroup.Enum PropertyGroupEnum
    {
        get { return PropertyKeyComponentGroup.Enum.LootTable; }
    }
}
