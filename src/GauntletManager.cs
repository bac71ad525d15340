/*
 * Runs the gauntlet mode: a sequence of level chains whose location themes come from a
 * history-based selector, with a boss chain forced at regular intervals. OnSystemCreated must run
 * first, because it adds the two selector components and builds the list of distinct themes from
 * the configured chains. NewGauntlet resets the counters, instances the first chain at rank 1,
 * gives player one the starting loot and moves there. CreateNextLevelChain then picks and
 * instances each following chain at the player's rank plus an advantage that grows after each
 * boss. Transfer stores the counters and the selector histories in a save archive.
 */
using AssemblyCSharp;
using System.Collections.Generic;
using UnityEngine;

public class GauntletManager : MonoBehaviour, IPrefabSystem {

    public LootTable StartingPlayerLoot;
    public LocationTheme FirstLocationThemePrefab;
    public List<LevelChain> LevelChainPrefabs;

    List<LocationTheme> m_locationThemePrefabs;
    LocationThemeSelector m_locationSelector;
    int m_numLevelChainsTotal;
    int m_numLevelChainsStandard;
    /// <summary>
    /// Added to the player's rank for every new chain; it grows by one each time the next chain is
    /// chosen coming out of a boss chain.
    /// </summary>
    int m_cpuRankAdvantage;

    public int NumLocationsBetweenBosses;
    public List<LevelChain> BossLevelChainPrefabs;
    LevelChainSelector m_bossLevelChainSelector;

    public bool IsGauntletGame {
        get { return GameSettings.Instance.IsGauntlet; }
    }

    public static GauntletManager Instance {
        get { return Game.Instance.GauntletManager; }
    }

    public void OnSystemCreated() {
        m_locationSelector = gameObject.AddComponent<LocationThemeSelector>();
        m_bossLevelChainSelector = gameObject.AddComponent<LevelChainSelector>();

        m_locationThemePrefabs = new List<LocationTheme>();
        // Invalid entries are removed from LevelChainPrefabs itself, and i-- keeps the loop from
        // skipping the element that moves into the removed slot. Each theme is listed only once,
        // even when several chains share it.
        for( int i = 0; i < LevelChainPrefabs.Count; i++ ) {
            LevelChain levelChain = LevelChainPrefabs[i];
            if( levelChain == null || levelChain.LocationThemePrefab == null ) {
                Debug.LogErrorFormat("Level chain prefab {0} is not valid for gauntlet", levelChain);
                LevelChainPrefabs.RemoveAt(i--);
            } else if( m_locationThemePrefabs.Contains(levelChain.LocationThemePrefab) == false )
                m_locationThemePrefabs.Add(levelChain.LocationThemePrefab);
        }
    }

    public void Clear() {
        m_numLevelChainsTotal = 0;
        m_numLevelChainsStandard = 0;
        m_cpuRankAdvantage = 0;
        m_locationSelector.Clear();
        m_bossLevelChainSelector.Clear();
    }

    /// <summary>
    /// Collects every standard chain prefab whose theme matches and picks one with the game's
    /// random source; callers treat a null result as no match. The picker is freed before
    /// returning.
    /// </summary>
    LevelChain selectLevelChainPrefabInLocation(LocationTheme locationThemePrefab) {
        Picker<LevelChain> picker = PickerManager.Instance.NewPicker<LevelChain>(Game.Instance.Random, null);

        for( int i = 0; i < LevelChainPrefabs.Count; i++ ) {
            LevelChain levelChainPrefab = LevelChainPrefabs[i];
            if( levelChainPrefab.LocationThemePrefab == locationThemePrefab )
                picker.Add(levelChainPrefab);
        }

        LevelChain levelChain = null;
        picker.Choose(out levelChain);
        picker.Free();
        return levelChain;
    }

    /// <summary>
    /// Creates the chain through the game's collection for player one, and destroys a chain that
    /// has no root level and reports it as a failure. Only successful chains raise the total, and
    /// only those from LevelChainPrefabs count as standard, so boss chains add to the total but not
    /// to the standard count that spaces the bosses.
    /// </summary>
    LevelChain instanceLevelChain(LevelChain levelChainPrefab, int rank) {
        LevelChainCollection lcc = Game.Instance.LevelChains;

        LevelChain levelChain = lcc.CreateLevelChain(levelChainPrefab, rank, LevelChain.Source.System, Player.GetPlayer(Player.Index.One), Quest.IID.Invalid, null, default(ActorLocation));
        if( levelChain == null ) {
            Debug.LogErrorFormat("Unable to instance gauntlet level chain {0}", levelChainPrefab);
            return null;
        }

        Level rootLevel = levelChain.RootLevel;
        if( rootLevel == null ) {
            Debug.LogErrorFormat("Level chain {0} has no root level for new gauntlet", levelChain);
            levelChain.DestroyLevelChain(false);
            return null;
        }

        m_numLevelChainsTotal++;

        if( LevelChainPrefabs.Contains(levelChainPrefab) )
            m_numLevelChainsStandard++;

        return levelChain;
    }

    public void NewGauntlet() {

        // The chain counters, the cpu rank advantage and the location and boss histories of an
        // earlier run start again.
        Clear();

        LevelChain levelChainPrefab = selectLevelChainPrefabInLocation(FirstLocationThemePrefab);
        if( levelChainPrefab == null ) {
            Debug.LogErrorFormat("Unable to select level chain for first location theme {0}", FirstLocationThemePrefab);
            return;
        }

        // Specify the theme to be used for the next level chain
        m_locationSelector.ManualPick(levelChainPrefab.LocationThemePrefab);

        LevelChain levelChain = instanceLevelChain(levelChainPrefab, 1);
        if( levelChain == null )
            return;

        Player player = Player.GetPlayer(Player.Index.One);
        // The starting loot goes to player one before the move, with the player passed as both
        // arguments.
        StartingPlayerLoot.SpawnLoot(player, player);

        StartLocation startLocation = StartLocation.Create(levelChain.RootLevel.MapId);
        Game.Instance.GotoMap(startLocation);
        
        // @Analytics
        AnalyticsManager.Instance.NewGauntlet();
    }

    /// <summary>
    /// Fields are read or written in one fixed order that must match between save and load; a
    /// failed selector transfer stops the rest.
    /// </summary>
    public bool Transfer( Archive archive ) {

        archive.TransferInt(ref m_numLevelChainsTotal);
        archive.TransferInt(ref m_numLevelChainsStandard);
        archive.TransferInt(ref m_cpuRankAdvantage);
        if( m_locationSelector.Transfer(archive) == false )
            return false;

        if( m_bossLevelChainSelector.Transfer(archive) == false )
            return false;

        return true;
    }

    /// <summary>
    /// After a non-boss chain, a boss chain is chosen whenever the standard count is a multiple of
    /// NumLocationsBetweenBosses, e.g. with 3, after the 3rd and 6th standard chains. Coming out of
    /// a boss chain raises the advantage and always leads to a normal location, so two boss chains
    /// never follow each other. If the boss selector returns nothing, a normal location is used as
    /// well.
    /// </summary>
    LevelChain selectNextLevelChainPrefab(LevelChain currentLevelChainPrefab)
    {
        LevelChain levelChainPrefab = null;

        // Force boss location
        if (BossLevelChainPrefabs.Contains(currentLevelChainPrefab) == false)
        {
            if (m_numLevelChainsStandard % NumLocationsBetweenBosses == 0)
                levelChainPrefab = m_bossLevelChainSelector.SelectPrefab(Game.Instance.Random, BossLevelChainPrefabs);
        }
        else
        {
            m_cpuRankAdvantage++;
        }

        if (levelChainPrefab == null)
        {
            LocationTheme locationThemePrefab = m_locationSelector.SelectPrefab(Game.Instance.Random, m_locationThemePrefabs);
            if (locationThemePrefab == null)
            {
                Debug.LogErrorFormat("Unable to select location theme prefab for next gauntlet level chain");
                return null;
            }

            levelChainPrefab = selectLevelChainPrefabInLocation(locationThemePrefab);
            if (levelChainPrefab == null)
            {
                Debug.LogErrorFormat("Unable to select level chain prefab in location theme {0} for next gauntlet level chain", locationThemePrefab);
                return null;
            }
        }

        return levelChainPrefab;
    }

    public LevelChain CreateNextLevelChain(Player player) {

        if( player == null )
            return null;

        // The current map's chain prefab decides whether a boss chain has just been finished.
        Level levelCurrent = MapBase.Instance.Level;

        LevelChain levelChainPrefab = selectNextLevelChainPrefab(levelCurrent.LevelChain.LevelChainPrefab);

        // The rank of the next level chain is the rank of the current player plus the cpu rank advantage
        int rank = player.GetRankBase();
        // For example, a player of rank 4 after two boss chains gets a chain of rank 6.
        rank += m_cpuRankAdvantage;

        LevelChain levelChain = instanceLevelChain(levelChainPrefab, rank);

        return levelChain;
    }
}
