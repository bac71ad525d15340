using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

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
        foreach (Quest quest in m_quests)
        {
            if (quest.Id == id)
            {
                return quest;
            }
        }
        return null;
    }

    /// <summary>
    /// The events sent since the log was made, oldest first.
    /// </summary>
    public IList<Quest.Event> Events { get { return m_events; } }

    /// <summary>
    /// Records the event and sends it to each of the quests.
    /// </summary>
    public void SendEvent(Quest.Event questEvent)
    {
        m_events.Add(questEvent);
        foreach (Quest quest in m_quests.ToArray())
        {
            quest.SendEvent(questEvent);
        }
    }

    /// <summary>
    /// Puts the query to each quest; it is rejected when any of them refuses it.
    /// </summary>
    public Quest.Query.Result SendQuery(Quest.Query query)
    {
        Quest.Query.Result result = new Quest.Query.Result();
        foreach (Quest quest in m_quests)
        {
            if (quest.Rejects(query))
            {
                result.IsRejected = true;
                break;
            }
        }
        return result;
    }

    public void CompleteTownTriggeredQuests()
    {
        foreach (Quest quest in m_quests)
        {
            quest.IsComplete |= quest.TownTriggered;
        }
    }

    /// <summary>
    /// The complete quests started in town leave the log.
    /// </summary>
    public void CloseTownTriggeredQuests()
    {
        for (int i = m_quests.Count - 1; i >= 0; i--)
        {
            if (m_quests[i].TownTriggered && m_quests[i].IsComplete)
            {
                m_quests.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The quests something outside the player keeps leave the log.
    /// </summary>
    public void DestroyExternal()
    {
        for (int i = m_quests.Count - 1; i >= 0; i--)
        {
            if (m_quests[i].External)
            {
                m_quests.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The quests: the count, then each one's prototype, id, target name and state. On read the
    /// log is emptied first, and each target name is kept by a text on the player.
    /// </summary>
    public bool Transfer(Archive archive, Player player)
    {
        int count = m_quests.Count;
        archive.TransferInt(ref count);
        if (archive.IsRead())
        {
            m_quests.Clear();
        }
        for (int i = 0; i < count; i++)
        {
            Quest quest = archive.IsWrite() ? m_quests[i] : new Quest();
            string target = quest.GetTargetName();
            bool complete = quest.IsComplete;
            if (!archive.TransferPrefabReference(ref quest.Prototype))
            {
                return false;
            }
            archive.TransferEnum(ref quest.Id);
            archive.TransferString(ref target);
            archive.TransferBool(ref complete);
            archive.TransferBool(ref quest.TownTriggered);
            archive.TransferBool(ref quest.External);
            if (archive.IsRead())
            {
                quest.IsComplete = complete;
                if (target != null)
                {
                    quest.TargetName = player.gameObject.AddComponent<LocalizedText>();
                    quest.TargetName.Text = target;
                }
                m_quests.Add(quest);
            }
        }
        return true;
    }

    /// <summary>
    /// Only Quest.Accept adds a quest; false, with an error, when one of its id is here already.
    /// </summary>
    internal bool Add(Quest quest)
    {
        if (GetQuest(quest.Id) != null)
        {
            Debug.LogError("Quest log already holds a quest " + quest.Id);
            return false;
        }
        m_quests.Add(quest);
        return true;
    }
}
