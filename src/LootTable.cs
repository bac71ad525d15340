using System.Collections.Generic;
using AssemblyCSharp;

/// <summary>
/// A table of loot an actor or event can give.
/// </summary>
public class LootTable : PropertyKeyComponent
{
    /// <summary>
    /// The items the table gives, one of each.
    /// </summary>
    public List<Actor> ItemPrefabs = new List<Actor>();

    public override PropertyKeyComponentGroup.Enum PropertyGroupEnum
    {
        get { return PropertyKeyComponentGroup.Enum.LootTable; }
    }
}
