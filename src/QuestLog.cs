using System.Collections.Generic;

/// <summary>
/// The quests a player has taken on, and the events sent to them.
/// </summary>
public class QuestLog
{
    private List<Quest.Event> m_events = new List<Quest.Event>();
    private List<Quest> m_quests = new List<Quest>();

    /// <summary>
    /// The player's quest with the id, or null.
    /// </summary>
    public Quest GetQuest(Quest.IID id)
    {
        return m_quests.Find(quest => quest.Id == id);
    }

    /// <summary>
    /// The events sent since the log was made, oldest first.
    /// </summary>
    public IList<Quest.Event> Events { get { return m_events; } }

    public void SendEvent(Quest.Event questEvent)
    {
        m_events.Add(questEvent);
    }
}
