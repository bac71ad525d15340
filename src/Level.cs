using AssemblyCSharp;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An instance of a map.  Stores all state information about an instance
/// of a map (ie. everything needed to be archived into save game files) for
/// a given LevelPrototype.  A Level represents an instance of a map that has
/// been selected in a LevelSpec from a LevelChain of map prototypes.  
/// 
/// Notes:
///     - Use Level for game code when referencing the in-game related functionality of a
///       map.  Only use MapBase for low level map related rendering functionality.
///     - References to Level in game code are fairly widespread where using MapBase would
///       be cleaner.
/// </summary>
public class Level : MonoBehaviour
{
    /// <summary>
    /// Identifies the way data is persisted
    /// </summary>
    public struct Settings
    {
        
        public MapBase.MapId LevelId;
        public LevelPrototype LevelPrototype;
        public Actor.IID EntranceActorIdOnPreviousMap;
        public ActorLocation OverworldLocation;
        public int IndexInLevelChain;
        public int Rank;

        public LevelChain LevelChain;
        public Level PrevLevelInChain;

        public Settings(LevelChain levelChain, Level prevLevelInChain)
        {
            LevelId = MapBase.MapId.Invalid;
            LevelPrototype = null;

            PrevLevelInChain = prevLevelInChain;
            EntranceActorIdOnPreviousMap = Actor.IID.Invalid;
            OverworldLocation = ActorLocation.Invalid;
            IndexInLevelChain = 0;
            Rank = 0;

            LevelChain = levelChain;
        }

        public override string ToString()
        {
            return string.Format("{0}, level.id={1}, level.rank={2}",
                LevelPrototype, LevelId, Rank);
        }

        /// <summary>
        /// Field order is the archive layout. LevelChain and PrevLevelInChain are not stored and
        /// must come from the constructor.
        /// </summary>
        public bool Transfer(Archive archive)
        {
            archive.TransferMapId(ref LevelId);

            if (!archive.TransferPrefabReference(ref LevelPrototype))
            {
                return false;
            }

            archive.TransferActorId(ref EntranceActorIdOnPreviousMap);
            OverworldLocation.Transfer(archive);
            archive.TransferInt(ref IndexInLevelChain);
            archive.TransferInt(ref Rank);

            return true;
        }
    };

    /// <summary>
    /// Persisted: map colors definition
    /// </summary>
    private CellSetColors m_mapColors;

    /// <summary>
    /// Peristed: index of color set selected for mapColors
    /// </summary>
    private int m_selectedMapColorsIndex = -1;

    /// <summary>
    /// Persisted: which set m_selectedMapColorsIndex refers to
    /// </summary>
    private ColorSource m_selectedMapColorsSource;

    /// <summary>
    /// Source of the selected map colors set
    /// </summary>
    private enum ColorSource
    {
        LevelChain,
        LevelPrototype
    };

    /// <summary>
    /// Persisted.  Does the current map color return a random theme color.
    /// </summary>
    private bool m_hasRandomMonoColor;

    /// <summary>
    /// Persisted.
    /// </summary>
    private Color m_randomMonoColor;

    /// <summary>
    /// Not persisted
    /// </summary>
    private AudioClip m_musicPrefab;

    /// <summary>
    /// Persisted.
    /// </summary>
    private int m_selectedMusicIndex = -1;

    /// <summary>
    /// Whether the level has been visited after being generated.
    /// </summary>
    private bool m_hasVisited;

    /// <summary>
    /// Persisted.
    /// </summary>
    private LevelChainCollection m_subLevelChains;

    /// <summary>
    /// Persisted.  Number of greedlings spawned on this level.
    /// </summary>
    private int m_greedlingSpawnCount;

    /// <summary>
    /// Names of the enemies populated for this level instance.  Persisted.
    /// </summary>
    private List<string> m_populatedEnemyPrefabKeys = new List<string>(8);

    /// <summary>
    /// Identifies what the level is
    /// </summary>
    private Settings m_settings;

    /// <summary>
    /// Architect plans used are recorded here and copied into LevelChain when level is successfully generated.
    /// </summary>
    private List<ArchitectPlan.Id> m_usedArchitectPlans = new List<ArchitectPlan.Id>(16);

    private LevelStats m_stats;

    public static Level Instance { get { return MapBase.Instance.Level; } }

    public static int CurrentRank { get { return Instance.Rank; } }

    public LevelPrototype Prototype { get { return m_settings.LevelPrototype; } }

    public MapBase.MapId MapId { get { return m_settings.LevelId; } }

    public bool IsTown { get { return Prototype.IsTown; } }

    public bool IsDungeon { get { return Prototype.IsDungeon; } }

    public CellSetColors MapColors { get { return m_mapColors; } }

    public AudioClip MusicPrefab { get { return m_musicPrefab; } }

    //not persisted
    public string Scene { get { return Prototype.SceneName; } }

    /// <summary>
    /// Whether a map has been instantiated for this level.
    /// </summary>
    public bool IsInstanced { get { return m_hasVisited; } }

    /// <summary>
    /// Whether this level has been visited.
    /// </summary>
    public bool HasVisited { get { return m_hasVisited; } }

    //each level understands what it's parent is
    //the level chain collection should be parented in the hierarchy
    //under the entrance actor that instanced it
    public Actor.IID EntranceActorIdOnPreviousMap { get { return m_settings.EntranceActorIdOnPreviousMap; } }

    public ActorLocation OverworldLocation { get { return m_settings.OverworldLocation; } }

    /// <summary>
    /// Index of this level within its level chain.
    /// </summary>    
    public int LevelChainIndex { get { return m_settings.IndexInLevelChain; } }

    public bool IsFirstInChain { get { return LevelChainIndex == 0; } }

    /// <summary>
    /// Pointer to this levels containing level chain, whose
    /// parent is the tile on the previous level that was
    /// responsible for creating this level chain.
    /// </summary>
    public LevelChain LevelChain { get { return m_settings.LevelChain; } }

    /// <summary>
    /// Derived from container LevelChain.
    /// </summary>
    public Level PrevLevelInChain { get { return m_settings.PrevLevelInChain; } }

    /// <summary>
    /// Difficulty rank
    /// </summary>
    public int Rank { get { return m_settings.Rank; } }

    public Settings InstanceSettings { get { return m_settings; } }

    /// <summary>
    /// Number of greedlings spawned on this level.  This is persisted.
    /// </summary>
    public int GreedlingSpawnCout { get { return m_greedlingSpawnCount; } }

    /// <summary>
    /// Non-null if level/level-chain stats are enabled. Accumulates stats when not null.
    /// </summary>
    public LevelStats Stats
    {
        // Returns null whenever the chain has stats disabled, even if stats were loaded. Otherwise
        // they are created on first use.
        get
        {
            if (!LevelChain.LevelStatsEnabled)
            {
                return null;
            }
            if (m_stats == null)
            {
                m_stats = new LevelStats();
            }
            return m_stats;
        }
    }

    /// <summary>
    /// Called by MapBase. Handles clean up in failure case.
    /// </summary>
    public void OnGenerateComplete(bool success)
    {
        // On success the used plans pass to the chain. On failure the spawn count, enemy keys and
        // plans are cleared so a later attempt starts empty.
        if (success)
        {
            // save known used plans
            LevelChain.RecordUsedPlans(m_usedArchitectPlans);
        }
        else
        {
            // clear transient data
            m_greedlingSpawnCount = 0;
            m_populatedEnemyPrefabKeys.Clear();
            m_usedArchitectPlans.Clear();
        }
    }

    public override string ToString()
    {
        return string.Format("Level.Id={0}, Level.Prototype={1}, Level.IndexInLevelChain={2}, Level.LevelChain={3}",
            MapId, Prototype, LevelChainIndex, LevelChain);
    }

    /// <summary>
    /// Creates the Level instance.
    /// </summary>
    public static Level NewLevelInstance(Settings settings)
    {
        GameObject levelGameObject = new GameObject();
        Level level = levelGameObject.AddComponent<Level>();
        // Settings must be assigned before the name is set and before parenting, since ToString
        // and LevelChain read them. LevelChain must be non-null.
        level.m_settings = settings;
        level.m_hasVisited = false;
        level.name = level.ToString();

        //Re-parent this level to be under our level chain
        level.transform.parent = level.LevelChain.transform;

        return level;
    }

    public void SetVisited()
    {
        // The chain is notified only on the first visit.
        if (!m_hasVisited)
        {
            m_hasVisited = true;
            LevelChain.OnVisited(this);
        }
    }

    /// <summary>
    /// Example: a chain of depth 3 has its last level at index 2.
    /// </summary>
    public bool IsLastInChain { get { return LevelChainIndex == LevelChain.Depth - 1; } }

    /// <summary>
    /// Pass false to check for sub-chains without creating an empty collection.
    /// </summary>
    public LevelChainCollection GetSubLevelChains(bool create = true)
    {
        if (m_subLevelChains == null && create)
            m_subLevelChains = new LevelChainCollection(this);

        return m_subLevelChains;
    }

    public Level GetSubLevel(MapBase.MapId id)
    {
        if (m_subLevelChains != null)
        {
            return m_subLevelChains.GetLevel(id);
        }
        return null;
    }

    /// <summary>
    /// Destroy the present level, with all its child level chains.
    /// </summary>
    public void DestroyLevel(bool sendAnalytics)
    {
        MapBase mapBase = MapBase.Instance;
        // Destroying the current map's level is logged but still goes ahead.
        if (mapBase != null &&
            mapBase.Level == this)
        {
            Debug.LogErrorFormat(
                "Destroying the current level can result in invalid save game files!! Level={0}", this);
        }

        // Analytics are sent only for visited levels. Sub-chains are destroyed before this level's
        // own GameObject.
        if (sendAnalytics && HasVisited)
        {
            AnalyticsManager.Instance.LevelStats(this);
        }

        if (m_subLevelChains != null)
        {
            m_subLevelChains.DestroyAllLevelChains(sendAnalytics);
            m_subLevelChains = null;
        }

        UnityEngine.Object.Destroy(gameObject);
    }

    public void SelectOptions(System.Random rand, LevelSpec levelSpec)
    {
        if (levelSpec == null)
        {
            Debug.LogError("No level spec to select colors for level " + this);
            return;
        }

        CellSetColors parentMapColors = null;
        AudioClip parentMusicClip = null;

        // dig upwards to get color prefab of next lower level 
        if (!IsFirstInChain)
        {
            var prevMapColorLevel = PrevLevelInChain;
            if (prevMapColorLevel == null)
            {
                Debug.LogError("Expected level parent for option selections. level=" + this);
            }
            else
            {
                CellSetColors prevMapColors = prevMapColorLevel.MapColors;
                if (prevMapColors != null)
                {
                    parentMapColors = prevMapColors.ParentPrefab;
                }
                parentMusicClip = prevMapColorLevel.MusicPrefab;
            }
        }

        // colors
        if (m_mapColors == null)
        {
            CellSetColors selected = null;

            // load the selected prefab by index if specified
            if (m_selectedMapColorsIndex >= 0)
            {
                CellSetColorsSet set = null;
                switch (m_selectedMapColorsSource)
                {
                    case ColorSource.LevelChain:
                        set = LevelChain.CellSetColors;
                        break;
                    case ColorSource.LevelPrototype:
                        set = Prototype.CellSetColors;
                        break;
                }
                if (set != null &&
                    m_selectedMapColorsIndex < set.Count)
                {
                    selected = set[m_selectedMapColorsIndex];
                }
            }

            // select randomly from available lists
            if (selected == null)
            {
                // The prototype's colour sets take priority over the chain's. The index and source
                // are recorded so they can be restored on load.
                if (Prototype.CellSetColors != null)
                {
                    selected = Prototype.CellSetColors.Random(rand, parentMapColors);
                    if (selected != null)
                    {
                        m_selectedMapColorsIndex = Prototype.CellSetColors.Set.IndexOf(selected);
                        m_selectedMapColorsSource = ColorSource.LevelPrototype;
                    }
                }
                // select randomly from the level chain
                if (selected == null &&
                    LevelChain.CellSetColors != null)
                {
                    selected = LevelChain.CellSetColors.Random(rand, parentMapColors);
                    if (selected != null)
                    {
                        m_selectedMapColorsIndex = LevelChain.CellSetColors.Set.IndexOf(selected);
                        m_selectedMapColorsSource = ColorSource.LevelChain;
                    }
                }
            }

            if (selected != null)
            {
                m_mapColors = CellSetColors.InstanceColors(selected, this);
                // A saved mono colour is reapplied as it was. Otherwise a new one is chosen from
                // the previous level's hue, or from -1 when that level has none.
                if (m_mapColors != null && m_hasRandomMonoColor)
                {
                    m_mapColors.SetMonoColor(m_randomMonoColor);
                }
                else if (m_mapColors != null &&
                        m_mapColors.RandomMonoColor)
                {
                    float randomHue = -1.0f;
                    Level prevLevel = (LevelChainIndex > 0) ? LevelChain.GetLevelByIndex(LevelChainIndex - 1) : null;
                    if (prevLevel != null &&
                        prevLevel.m_hasRandomMonoColor)
                    {
                        randomHue = prevLevel.m_randomMonoColor.GetHue();
                    }
                    
                    m_randomMonoColor = m_mapColors.SelectMonoColor(randomHue);
                    m_hasRandomMonoColor = true;
                }
            }
        }

        // music
        if (m_musicPrefab == null)
        {
            // select via stored previous selection for replay behavior
            if (m_selectedMusicIndex >= 0 && 
                m_selectedMusicIndex < levelSpec.MusicBackground.Count)
            {
                m_musicPrefab = levelSpec.MusicBackground[m_selectedMusicIndex];
            }
            // select via optional previous level prefab
            if (m_musicPrefab == null)
            {
                m_musicPrefab = levelSpec.MusicBackground.Random(rand, parentMusicClip);
                m_selectedMusicIndex = levelSpec.MusicBackground.IndexOf(m_musicPrefab);
            }
        }
    }
    
    public bool Transfer(GameArchive gameArchive)
    {
        // The presence flag comes first so a reader knows whether a stats block follows. On read,
        // stats are created before they are filled.
        bool haveStats = (m_stats != null);
        gameArchive.TransferBool(ref haveStats);
        if (haveStats)
        {
            if (gameArchive.IsRead() &&
                m_stats == null)
            {
                m_stats = new LevelStats();
            }
            if (!m_stats.Transfer(gameArchive))
            {
                return false;
            }
        }
        // Stats are read even when the chain has them disabled, which keeps the stream position
        // right, and are then dropped.
        if (gameArchive.IsRead() &&
            m_stats != null &&
            !LevelChain.LevelStatsEnabled)
        {
            m_stats = null;
        }

        gameArchive.TransferInt(ref m_selectedMapColorsIndex);
        gameArchive.TransferEnum(ref m_selectedMapColorsSource);
        gameArchive.TransferBool(ref m_hasRandomMonoColor);
        // The colour is only in the stream when the flag is set, so the flag must be transferred
        // first.
        if (m_hasRandomMonoColor)
        {
            gameArchive.TransferColor(ref m_randomMonoColor);
        }

        gameArchive.TransferInt(ref m_selectedMusicIndex);

        gameArchive.TransferBool(ref m_hasVisited);

        gameArchive.TransferInt(ref m_greedlingSpawnCount);

        // Populated enemies exist only from AddedPopulatedEnemiesToLevel on. A missing or empty
        // key fails the whole load.
        if (gameArchive.Version >= SaveGameVersion.AddedPopulatedEnemiesToLevel)
        {
            int count = (m_populatedEnemyPrefabKeys != null) ? m_populatedEnemyPrefabKeys.Count : 0;
            gameArchive.TransferInt(ref count);
            if (count > 0)
            {
                if (gameArchive.IsRead()) m_populatedEnemyPrefabKeys.Clear();
                for (int i = 0; i < count; ++i)
                {
                    string prefabKey = gameArchive.IsWrite() ? m_populatedEnemyPrefabKeys[i] : null;
                    if (!gameArchive.TransferPrefabKey(ref prefabKey) ||
                        string.IsNullOrEmpty(prefabKey))
                    {
                        return false;
                    }
                    if (gameArchive.IsRead())
                    {
                        m_populatedEnemyPrefabKeys.Add(prefabKey);
                    }
                }
            }
        }

        LevelChainCollection subLevelChains = GetSubLevelChains(false);
        bool hasSublevelChains = (subLevelChains != null);
        gameArchive.TransferBool(ref hasSublevelChains);
        if (hasSublevelChains)
        {
            if (gameArchive.IsWrite())
            {
                if (!subLevelChains.Transfer(gameArchive))
                    return false;
            }
            else
            {
                // On read this level must not already own sub-chains, because they are created
                // here from the archive.
                if (subLevelChains != null)
                {
                    Debug.LogError("Expected null sublevel chains for " + this);
                    return false;
                }

                subLevelChains = GetSubLevelChains();
                if (!subLevelChains.Transfer(gameArchive))
                    return false;
            }
        }

        //All map instances persist data separately.  This also includes non-visited levels, because 
        //a 'level' is a part of a 'level chain', which may have visited child tiles on the level (created by those tiles)
        //Any given LevelChain, Level, or MapBase can only be one of two states.  IsRead, or IsWrite, never both.  
        //Hence this is a transfer, except that there are two paths.
        MapBase mapInstance = MapBase.Instance;
        MapBase mapToWrite = null;
        if (mapInstance != null &&
            mapInstance.Id == MapId)
        {
            mapToWrite = mapInstance;
        }

        if (!transferMapInstanceData(MapId, gameArchive, mapToWrite))
        {
            Debug.LogError("Error transferring map instance data. mapId=" + MapId);
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Writes the map data of this level, either from the current map or copied
    /// from the previous save game, preceded by its size.  Skips it when reading.
    /// </summary>
    private bool transferMapInstanceData(MapBase.MapId mapId, GameArchive gameArchive, MapBase mapToWrite)
    {
        // Layout is a fixed-size length followed by the map data. The length is first written as 0
        // and patched at startPos once the real size is known.
        long startPos = gameArchive.Position;

        //encapsulate the size of the map data
        long dataSize = 0L;
        gameArchive.TransferFixedSize(ref dataSize);
        long curPos = gameArchive.Position;

        if (gameArchive.IsWrite())
        {
            //write from mapToWrite
            bool writeFromPrevSaveGame = false;
            SaveGame prevSaveGame = gameArchive.SaveGame.PreviousSaveGame;
            if (mapToWrite != null)
            {
                //Hack: until we support more than one player.
                Player player = Player.GetPlayer(Player.Index.One);
                if (!mapToWrite.Transfer(player, mapToWrite.LevelSpec, gameArchive))
                {
                    Debug.LogError("Error writing map " + mapToWrite);
                    return false;
                }
            }
            else
            {
                //write from previous save game
                if (prevSaveGame != null)
                {
                    if (!prevSaveGame.CopyMapTo(mapId, gameArchive))
                    {
                        Debug.LogError(string.Format("Error copying map {0} from previous save game {1}",
                            mapId, prevSaveGame));
                        return false;
                    }
                    writeFromPrevSaveGame = true;
                }
            }

            //Update size we just wrote to stream            
            dataSize = gameArchive.Position - curPos;

            if (writeFromPrevSaveGame)
            {
                //assert copy worked
                SaveGameMarkers.MapDataMarker mapDataMarker = 
                    prevSaveGame.Markers.GetMapDataMarker(mapId);
                if (mapDataMarker.DataMarker.DataSize != dataSize)
                {
                    Debug.LogError(string.Format(
                        "Copied map data size mismatch. expected={0}, actual={1}",
                        mapDataMarker.DataMarker.DataSize, dataSize));
                    return false;
                }
            }

            //Encapsulate the size of the data we just wrote
            gameArchive.TransferFixedSizeAt(startPos, ref dataSize);

            //Remember the data marker
            SaveGameMarkers.MapDataMarker dataMarker = new SaveGameMarkers.MapDataMarker();
            dataMarker.MapId = mapId;
            // The marker records where the data starts, after the length field, so the block can
            // later be copied by position and size.
            dataMarker.DataMarker.DataPos = curPos;
            dataMarker.DataMarker.DataSize = dataSize;
            gameArchive.SaveGame.Markers.SetMapDataMarker(dataMarker);
        }
        else
        {
            // Skip the map data as it's already been read in
            gameArchive.Skip(dataSize);
        }
        
        return true;
    }

    public bool IsFloorKnown()
    {
        //if this level instance is not the first in the level chain, floor is known.
        if (LevelChainIndex >= 1)
        {
            return true;
        }

        //if the 'next' instanced level in the level chain has been visited, floor known.
        if (LevelChain.NumInstancedLevels > 1)
        {
            Level nextInstancedLevel = LevelChain.GetLevelByIndex(1);
            if (nextInstancedLevel != null &&
                nextInstancedLevel.IsInstanced)
            {
                return true;
            }
        }
        return false;
    }

    public void ChangeRank(int newRank)
    {
        // Rank can only change before the level is instanced.
        if (IsInstanced)
        {
            Debug.LogError("Trying to change rank of instanced level " + this);
            return;
        }
        m_settings.Rank = newRank;
    }

    public void OnEnteredExitGateway(Actor user)
    {
        // only if last level
        if (IsLastInChain)
        {
            LevelChain.OnEnteredExitGateway(user);
        }

        // record stats
        var stats = Stats;
        if (stats != null)
        {
            stats.OnCompleted();
        }
    }

    /// <summary>
    /// Records a greedling spawned event.
    /// </summary>
    public void SpawnedGreedling()
    {
        ++m_greedlingSpawnCount;
    }

	public string GetDisplayName()
	{
        // prefer "floor override, no floor number", else "chain name + floor number"
        if (Prototype.LevelNameOverride != null)
        {
            return Prototype.LevelNameOverride.Translate(LocalizedText.TranslateFlag.None);
        }
        else if (LevelChain.DisplayName != null)
        {
            return LevelChain.DisplayName.Translate(LocalizedText.TranslateFlag.None);
        }
        return "<Missing Level Name>";
	}

    public string GetDisplayFloorText()
    {
        // The index is 0-based, so the first level shows floor 1.
        return Prototype.LocalizeFloorText(LevelChainIndex + 1);
    }

    public Gateway GetEntranceGatewayPrefab(Map map)
    {
        // overrides if declared
        if (Prototype.EntranceGatewayPrefabOverride != null)
        {
            return Prototype.EntranceGatewayPrefabOverride;    
        }

        //decide which gateway prefab, based on location-type of this level
        if (IsFirstInChain)
        {
            return map.DefaultCellSet.GatewaySet.EntranceGatewayPrefab;
        }
        else
        {
            return map.DefaultCellSet.GatewaySet.PrevGatewayPrefab;
        }
    }

    public Gateway GetExitGatewayPrefab(Map map)
	{
        // overrides if declared
        if (Prototype.ExitGatewayPrefabOverride != null)
        {
            return Prototype.ExitGatewayPrefabOverride;    
        }

        //decide which gateway prefab, based on location-type of this level
        if (IsLastInChain)
        {
            return map.DefaultCellSet.GatewaySet.ExitGatewayPrefab;
        }
        else
        {
            return map.DefaultCellSet.GatewaySet.NextGatewayPrefab;
        }		
	}

    public void SetPopulatedEnemies(List<Actor> enemyPrefabs)
    {
        // Replaces the list. Null prefabs and prefabs without a key are skipped.
        m_populatedEnemyPrefabKeys.Clear();
        if (enemyPrefabs != null && 
            enemyPrefabs.Count > 0)
        {
            for (int i = 0; i < enemyPrefabs.Count; ++i)
            {
                Actor enemyPrefab = enemyPrefabs[i];
                if (enemyPrefab != null &&
                    !string.IsNullOrEmpty(enemyPrefab.PrefabKey))
                {
                    m_populatedEnemyPrefabKeys.Add(enemyPrefab.PrefabKey);
                }
            }
        }
    }
    
    /// <summary>
    /// Appends to the caller's list without duplicates. Returns true only if at least one new
    /// prefab was added. Unresolvable keys are logged and skipped.
    /// </summary>
    public bool GetPopulatedEnemies(List<Actor> enemyPrefabs)
    {
        if (enemyPrefabs == null)
        {
            Debug.LogErrorFormat("No enemy prefab list for populated enemies");
            return false;
        }

        bool valuesRead = false;
        if (m_populatedEnemyPrefabKeys != null)
        {        
            var archiveComponentStore = ArchiveComponentStore.Instance;
            if (archiveComponentStore != null)
            {
                for (int i = 0; i < m_populatedEnemyPrefabKeys.Count; ++i)
                {
                    string prefabKey = m_populatedEnemyPrefabKeys[i];
                    Actor enemyPrefab = 
                        archiveComponentStore.GetPrefabComponentByKey(
                            prefabKey) as Actor;

                    if (enemyPrefab != null)
                    {
                        if (!enemyPrefabs.Contains(enemyPrefab))
                        {
                            enemyPrefabs.Add(enemyPrefab);
                            valuesRead = true;
                        }
                    }
                    else
                    {
                        Debug.LogErrorFormat(
                            "Ignoring populated enemy unresolvable prefab key {0}", prefabKey);
                    }
                }
            }
        }
        return valuesRead;
    }

    public bool UsesSameEnemiesFromPreviousLevel()
    {
        var sourceLevel = LevelChain.GetLevelInChainPrototype(LevelChainIndex);

        return (sourceLevel == null) ? false : sourceLevel.SameEnemiesAsPrevLevel;
    }

    public void RecordUsedPlan(ArchitectPlan planPrefab)
    {
        // Null plans are ignored, and each plan id is recorded at most once.
        if (planPrefab == null)
        {
            return;
        }

        if (!m_usedArchitectPlans.Contains(planPrefab.PlanId))
        {
            m_usedArchitectPlans.Add(planPrefab.PlanId);
        }
    }
}
