using System.Collections.Generic;

/// <summary>
/// A task the player has taken on.
/// </summary>
public class Quest
{
    /// <summary>
    /// Identifies one quest for the whole game. Invalid (0) stands for none.
    /// </summary>
    public enum IID
    {
        Invalid = 0,
    }

    public IID Id;

    /// <summary>
    /// The authored data the quest was made from.
    /// </summary>
    public QuestPrototype Prototype;

    /// <summary>
    /// The name the quest gives the actor it is about; null when it names none.
    /// </summary>
    public LocalizedText TargetName;

    /// <summary>
    /// Started by a town building: it leaves the log when play next begins in town, and the
    /// building offers it again.
    /// </summary>
    public bool TownTriggered;

    /// <summary>
    /// Offered by something outside the player, such as the travel gate, which keeps it: it leaves
    /// the player's log when play next begins in town.
    /// </summary>
    public bool External;

    public bool IsComplete { get; set; }

    private List<QuestAction> m_executedActions = new List<QuestAction>();

    public string GetTargetName()
    {
        return (TargetName != null) ? TargetName.Translate() : null;
    }

    /// <summary>
    /// Takes the quest into the log; false, with an error, when the log holds a quest of its id.
    /// </summary>
    public bool Accept(QuestLog questLog)
    {
        return questLog.Add(this);
    }

    /// <summary>
    /// Tries each of the prototype's actions on the event, in order. A one-shot action that has
    /// run is not tried again.
    /// </summary>
    public void SendEvent(Event questEvent)
    {
        if (Prototype == null)
        {
            return;
        }
        foreach (QuestAction action in Prototype.ActionPrefabs)
        {
            if (action != null && !(action.OneShot && m_executedActions.Contains(action)))
            {
                action.TryAction(this, questEvent);
            }
        }
    }

    /// <summary>
    /// Remembers that the one-shot action has run.
    /// </summary>
    public void RecordExecutedAction(QuestAction action)
    {
        if (!m_executedActions.Contains(action))
        {
            m_executedActions.Add(action);
        }
    }

    /// <summary>
    /// Whether the quest refuses what the query asks: while open, it refuses the queries its
    /// prototype names about a member of its cast (an actor made from a cast prefab, or placed as
    /// one).
    /// </summary>
    public bool Rejects(Query query)
    {
        return !IsComplete && Prototype != null && Prototype.RejectedQueries.Contains(query.QueryId) && query.Target != null &&
            (Prototype.FindCastMemberPrefab(query.Target.ParentPrefab) != null || Prototype.FindCastMemberPrefab(query.Target) != null);
    }

    /// <summary>
    /// A question put to a player's quests, which any of them may refuse.
    /// </summary>
    public class Query
    {
        public enum Id
        {
            CanOpenBuildableMenu,
        }

        public class Result
        {
            public bool IsRejected;
        }

        public Query(Id id, Player player, Actor target)
        {
            QueryId = id;
            Player = player;
            Target = target;
        }

        public Id QueryId { get; private set; }
        public Player Player { get; private set; }
        public Actor Target { get; private set; }
    }

    /// <summary>
    /// Something that happened that quests may count: sent to a player's quests.
    /// </summary>
    public class Event
    {
        public enum Id
        {
            PlayerSkillCompleted,
        }

        public Event(Id id, Player player)
        {
            EventId = id;
            Player = player;
        }

        public Id EventId { get; private set; }
        public Player Player { get; private set; }
        public AssemblyCSharp.Skill Skill { get; set; }
    }
}
