using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The town's gate to the world. For each of its destinations it makes a level chain, marked on
/// the world map, and a travel quest; accepting the quest lets the player travel there. Tapped, it
/// opens the world map rather than a menu.
/// </summary>
public class TravelGate : Buildable
{
    /// <summary>
    /// The travel quests the gate offers, one for each destination chain, with the chain's quest id.
    /// </summary>
    public class QuestCollection
    {
        private TravelGate m_gate;
        private List<Quest> m_quests = new List<Quest>();

        public QuestCollection(TravelGate gate)
        {
            m_gate = gate;
        }

        public int Count { get { return m_quests.Count; } }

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
        /// Makes the chain of each destination the game doesn't have yet, at the player's rank, and
        /// a quest for each destination chain without one. With force, the destination chains the
        /// player is not on are made anew first.
        /// </summary>
        public void TryGenerateQuests(Player player, bool force)
        {
            LevelChainCollection chains = Game.Instance.LevelChains;
            if (force)
            {
                m_quests.Clear();
                foreach (LevelChain chain in new List<LevelChain>(chains.EnumerateLevelChains()))
                {
                    if (m_gate.DestinationPrefabs.Contains(chain.LevelChainPrefab) && chain.GetLevel(MapBase.Instance.Id) == null)
                    {
                        chain.DestroyLevelChain(false);
                    }
                }
            }
            foreach (LevelChain prefab in m_gate.DestinationPrefabs)
            {
                LevelChain chain = findChain(prefab);
                if (chain == null)
                {
                    int rank = (player != null) ? Mathf.Max(1, player.GetRank()) : 1;
                    chain = chains.CreateLevelChain(prefab, rank, LevelChain.Source.System, player, newQuestId(), m_gate.Actor, default(ActorLocation));
                }
                if (chain != null && GetQuest(chain.QuestId) == null)
                {
                    Quest quest = new Quest();
                    quest.Id = chain.QuestId;
                    quest.Prototype = m_gate.TravelQuestPrototype;
                    quest.TargetName = chain.DisplayName;
                    quest.External = true;
                    m_quests.Add(quest);
                }
            }
        }

        private static LevelChain findChain(LevelChain prefab)
        {
            foreach (LevelChain chain in Game.Instance.LevelChains.EnumerateLevelChains())
            {
                if (chain.LevelChainPrefab == prefab)
                {
                    return chain;
                }
            }
            return null;
        }

        /// <summary>
        /// One past the highest quest id of the game's chains, so ids stay unique across loads.
        /// </summary>
        private static Quest.IID newQuestId()
        {
            int highest = 0;
            foreach (LevelChain chain in Game.Instance.LevelChains.EnumerateLevelChains())
            {
                highest = Mathf.Max(highest, (int)chain.QuestId);
            }
            return (Quest.IID)(highest + 1);
        }
    }

    public List<LevelChain> DestinationPrefabs = new List<LevelChain>();
    public QuestPrototype TravelQuestPrototype;

    private QuestCollection m_quests;

    public QuestCollection Quests
    {
        get
        {
            if (m_quests == null)
            {
                m_quests = new QuestCollection(this);
            }
            return m_quests;
        }
    }

    public bool IsAnyDestinationValid()
    {
        return Quests.Count > 0;
    }

    /// <summary>
    /// The destinations are made ready as play begins, and the travel tutorial is tried.
    /// </summary>
    public override void OnBeginPlay(Player player)
    {
        base.OnBeginPlay(player);
        Quests.TryGenerateQuests(player, false);
        TownManager.Instance.TryTravelTutorial();
    }

    public override MenuStatus OnTap(Player player)
    {
        base.OnTap(player);
        WorldMap worldMap = WorldMap.Instance;
        if (worldMap != null)
        {
            worldMap.MapToggle();
        }
        return MenuStatus.Stop;
    }
}
