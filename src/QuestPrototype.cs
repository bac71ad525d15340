using System.Collections.Generic;
using AssemblyCSharp;

/// <summary>
/// Authored data of one quest.
/// </summary>
public class QuestPrototype : PropertyKeyComponent
{
    /// <summary>
    /// The actors the quest's story is told with.
    /// </summary>
    public List<Actor> CastMemberPrefabs = new List<Actor>();

    /// <summary>
    /// The actions a quest of this kind tries, in order, on each event it is sent.
    /// </summary>
    public List<QuestAction> ActionPrefabs = new List<QuestAction>();

    public LocalizedText DisplayName;

    /// <summary>
    /// The dialog a building offers the quest with.
    /// </summary>
    public DialogPrototype GiverDialog;

    /// <summary>
    /// The queries a quest of this kind refuses, while open, about its cast.
    /// </summary>
    public List<Quest.Query.Id> RejectedQueries = new List<Quest.Query.Id>();

    public override PropertyKeyComponentGroup.Enum PropertyGroupEnum
    {
        get { return PropertyKeyComponentGroup.Enum.QuestPrototype; }
    }

    /// <summary>
    /// The cast member made from the prefab, or null when the prefab plays no part.
    /// </summary>
    public Actor FindCastMemberPrefab(Actor prefab)
    {
        return CastMemberPrefabs.Contains(prefab) ? prefab : null;
    }
}
