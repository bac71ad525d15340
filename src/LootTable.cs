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

    /// <summary>
    /// Makes the table's items at the source's rank and puts them in the receiver's inventories.
    /// </summary>
    public void SpawnLoot(Actor source, Actor receiver)
    {
        receiver.GiveLoot(this, source.GetRank(), LootEval.Option.None);
    }
}
