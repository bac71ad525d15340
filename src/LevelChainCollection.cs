using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The level chains of the game (Game.LevelChains), or those a level leads to. The game's own
/// collection hands out map ids, which stay unique for the whole game.
/// </summary>
public class LevelChainCollection
{
    private Level m_parentLevel;
    private Game m_game;
    private List<LevelChain> m_levelChains = new List<LevelChain>();
    private ulong m_lastMapId;

    /// <summary>
    /// The chains a level leads to; they live under that level.
    /// </summary>
    public LevelChainCollection(Level parentLevel)
    {
        m_parentLevel = parentLevel;
    }

    /// <summary>
    /// The game's own chains; they live under the game.
    /// </summary>
    public LevelChainCollection(Game game)
    {
        m_game = game;
    }

    private Transform parentTransform
    {
        get { return (m_parentLevel != null) ? m_parentLevel.transform : m_game.transform; }
    }

    public MapBase.MapId NewMapId()
    {
        if (m_game == null)
        {
            return Game.Instance.LevelChains.NewMapId();
        }
        return (MapBase.MapId)(++m_lastMapId);
    }

    public IEnumerable<LevelChain> EnumerateLevelChains()
    {
        return m_levelChains;
    }

    /// <summary>
    /// Instances a chain from its prefab, with its root level at the given rank.
    /// </summary>
    public LevelChain CreateLevelChain(LevelChain levelChainPrefab, int rank, LevelChain.Source source, Player player, Quest.IID questId, Actor entranceActor, ActorLocation overworldLocation)
    {
        if (levelChainPrefab == null)
        {
            Debug.LogError("No level chain prefab to create a level chain from");
            return null;
        }
        LevelChain levelChain = LevelChain.Create(levelChainPrefab, this, parentTransform, rank, source, questId, entranceActor, overworldLocation);
        m_levelChains.Add(levelChain);
        return levelChain;
    }

    public Level GetLevel(MapBase.MapId mapId)
    {
        for (int i = 0; i < m_levelChains.Count; i++)
        {
            Level level = m_levelChains[i].GetLevel(mapId);
            if (level != null)
            {
                return level;
            }
        }
        return null;
    }

    public void OnLevelChainDestroyed(LevelChain levelChain)
    {
        m_levelChains.Remove(levelChain);
    }

    public void DestroyAllLevelChains(bool sendAnalytics)
    {
        for (int i = m_levelChains.Count - 1; i >= 0; i--)
        {
            m_levelChains[i].DestroyLevelChain(sendAnalytics);
        }
        m_levelChains.Clear();
    }

    /// <summary>
    /// Layout: the last map id handed out, the chain count, then each chain.
    /// </summary>
    public bool Transfer(GameArchive archive)
    {
        long lastMapId = (long)m_lastMapId;
        archive.TransferInt64(ref lastMapId);
        m_lastMapId = (ulong)lastMapId;

        int count = m_levelChains.Count;
        archive.TransferInt(ref count);
        for (int i = 0; i < count; i++)
        {
            LevelChain levelChain = archive.IsWrite() ? m_levelChains[i] : null;
            if (!LevelChain.Transfer(archive, ref levelChain, this, parentTransform))
            {
                Debug.LogErrorFormat("Error transferring level chain {0}", levelChain);
                return false;
            }
            if (archive.IsRead())
            {
                m_levelChains.Add(levelChain);
            }
        }
        return true;
    }
}
