using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// A run of levels entered one after another, from its root level down to its last. The prefab
/// holds a LevelSpec per depth; an instanced chain makes its levels as they are reached: the
/// root when it is created, each next one when the level before it is first visited.
/// </summary>
public class LevelChain : ArchivePrefabComponent
{
    public enum Source
    {
        System,
    }

    public LocationTheme LocationThemePrefab;
    public LocalizedText DisplayName;
    public bool LevelStatsEnabled;
    public CellSetColorsSet CellSetColors;
    public List<LevelSpec> LevelSpecs = new List<LevelSpec>();

    /// <summary>
    /// The chain's marker on the world map, and where, from 0 to 1 across and down the map;
    /// Invalid for a chain that is not on the map.
    /// </summary>
    public MapMarker.IconId WorldMapMarkerIconId;
    public Vector2 WorldMapPosition;
    public bool ShowDifficulty;

    private List<Level> m_levels = new List<Level>();
    private List<ArchitectPlan.Id> m_usedPlans = new List<ArchitectPlan.Id>();
    private int m_rank;
    private Source m_source;
    private Quest.IID m_questId;
    private ActorLocation m_overworldLocation;
    private LevelChainCollection m_owner;

    /// <summary>
    /// The prefab this chain was instanced from.
    /// </summary>
    public LevelChain LevelChainPrefab { get; private set; }

    public int Depth { get { return LevelSpecs.Count; } }

    public int NumInstancedLevels { get { return m_levels.Count; } }

    public Level RootLevel { get { return GetLevelByIndex(0); } }

    /// <summary>
    /// The quest that leads to the chain; Invalid for none.
    /// </summary>
    public Quest.IID QuestId { get { return m_questId; } }

    public bool HasWorldMapMarker { get { return WorldMapMarkerIconId != MapMarker.IconId.Invalid; } }

    /// <summary>
    /// A chain with a marker shows on the world map once its root level is made.
    /// </summary>
    public bool IsVisibleOnWorldMap()
    {
        return HasWorldMapMarker && RootLevel != null;
    }

    /// <summary>
    /// True once a user has left the chain's last level through its exit.
    /// </summary>
    public bool IsCompleted { get; private set; }

    /// <summary>
    /// Instances the chain from its prefab with its root level.
    /// </summary>
    public static LevelChain Create(LevelChain prefab, LevelChainCollection owner, Transform parent, int rank, Source source, Quest.IID questId, Actor entranceActor, ActorLocation overworldLocation)
    {
        LevelChain levelChain = initialize(prefab, owner, parent, rank, source, questId, overworldLocation);
        if (levelChain.Depth == 0)
        {
            Debug.LogErrorFormat("Level chain {0} has no levels", prefab);
            return levelChain;
        }

        Level.Settings settings = levelChain.newLevelSettings(null);
        if (entranceActor != null)
        {
            settings.EntranceActorIdOnPreviousMap = entranceActor.Id;
        }
        levelChain.addLevel(settings);
        return levelChain;
    }

    private static LevelChain initialize(LevelChain prefab, LevelChainCollection owner, Transform parent, int rank, Source source, Quest.IID questId, ActorLocation overworldLocation)
    {
        LevelChain levelChain = Object.Instantiate(prefab, parent);
        levelChain.LevelChainPrefab = prefab;
        levelChain.m_owner = owner;
        levelChain.m_rank = rank;
        levelChain.m_source = source;
        levelChain.m_questId = questId;
        levelChain.m_overworldLocation = overworldLocation;
        return levelChain;
    }

    private Level.Settings newLevelSettings(Level prevLevel)
    {
        int index = NumInstancedLevels;
        Level.Settings settings = new Level.Settings(this, prevLevel);
        settings.LevelId = m_owner.NewMapId();
        settings.LevelPrototype = LevelSpecs[index].LevelPrototype;
        settings.OverworldLocation = m_overworldLocation;
        settings.IndexInLevelChain = index;
        settings.Rank = m_rank;
        return settings;
    }

    private Level addLevel(Level.Settings settings)
    {
        Level level = Level.NewLevelInstance(settings);
        LevelSpecs[settings.IndexInLevelChain].Level = level;
        m_levels.Add(level);
        return level;
    }

    public Level GetLevelByIndex(int index)
    {
        return (index >= 0 && index < m_levels.Count) ? m_levels[index] : null;
    }

    public LevelSpec GetLevelInChainPrototype(int index)
    {
        return (index >= 0 && index < LevelSpecs.Count) ? LevelSpecs[index] : null;
    }

    public Level GetLevel(MapBase.MapId mapId)
    {
        for (int i = 0; i < m_levels.Count; i++)
        {
            Level level = m_levels[i];
            if (level.MapId == mapId)
            {
                return level;
            }
            Level subLevel = level.GetSubLevel(mapId);
            if (subLevel != null)
            {
                return subLevel;
            }
        }
        return null;
    }

    public void RecordUsedPlans(List<ArchitectPlan.Id> usedPlans)
    {
        usedPlans.CopyUniqueTo(m_usedPlans);
    }

    /// <summary>
    /// The first visit to a level makes the next one in the chain, so its way down leads somewhere;
    /// the first visit to a chain counts it as entered.
    /// </summary>
    public void OnVisited(Level level)
    {
        // Reaching a chain's first level counts the chain as entered.
        if (level.LevelChainIndex == 0)
        {
            GameStats.Instance.LevelChainsEntered++;
            if (level.Prototype != null && level.Prototype.IsDungeon)
            {
                GameStats.Instance.DungeonLevelChainsEntered++;
            }
        }
        int nextIndex = level.LevelChainIndex + 1;
        if (nextIndex < Depth && nextIndex == NumInstancedLevels)
        {
            addLevel(newLevelSettings(level));
        }
    }

    public void OnEnteredExitGateway(Actor user)
    {
        IsCompleted = true;
    }

    public void DestroyLevelChain(bool sendAnalytics)
    {
        for (int i = m_levels.Count - 1; i >= 0; i--)
        {
            m_levels[i].DestroyLevel(sendAnalytics);
        }
        m_levels.Clear();
        if (m_owner != null)
        {
            m_owner.OnLevelChainDestroyed(this);
        }
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// Writes the chain and its levels, or reads them into a new chain instanced from the prefab
    /// the data names. Layout: prefab, rank, source, quest id, overworld location, completed flag,
    /// used plans, then each level's settings and state.
    /// </summary>
    public static bool Transfer(GameArchive archive, ref LevelChain levelChain, LevelChainCollection owner, Transform parent)
    {
        LevelChain prefab = (levelChain != null) ? levelChain.LevelChainPrefab : null;
        if (!archive.TransferPrefabReference(ref prefab))
        {
            return false;
        }
        if (archive.IsRead())
        {
            levelChain = initialize(prefab, owner, parent, 0, Source.System, Quest.IID.Invalid, ActorLocation.Invalid);
        }

        archive.TransferInt(ref levelChain.m_rank);
        archive.TransferEnum(ref levelChain.m_source);
        archive.TransferEnum(ref levelChain.m_questId);
        levelChain.m_overworldLocation.Transfer(archive);
        bool completed = levelChain.IsCompleted;
        archive.TransferBool(ref completed);
        levelChain.IsCompleted = completed;

        int planCount = levelChain.m_usedPlans.Count;
        archive.TransferInt(ref planCount);
        for (int i = 0; i < planCount; i++)
        {
            ArchitectPlan.Id plan = archive.IsWrite() ? levelChain.m_usedPlans[i] : ArchitectPlan.Id.Invalid;
            archive.TransferEnum(ref plan);
            if (archive.IsRead())
            {
                levelChain.m_usedPlans.Add(plan);
            }
        }

        int levelCount = levelChain.m_levels.Count;
        archive.TransferInt(ref levelCount);
        for (int i = 0; i < levelCount; i++)
        {
            Level level = archive.IsWrite() ? levelChain.m_levels[i] : null;
            Level.Settings settings = archive.IsWrite() ? level.InstanceSettings : new Level.Settings(levelChain, levelChain.GetLevelByIndex(i - 1));
            if (!settings.Transfer(archive))
            {
                return false;
            }
            if (archive.IsRead())
            {
                level = levelChain.addLevel(settings);
            }
            if (!level.Transfer(archive))
            {
                return false;
            }
        }
        return true;
    }
}
