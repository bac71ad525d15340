using UnityEngine;
using System;
using System.Collections.Generic;
using AssemblyCSharp;


/// <summary>
/// Base class for tracking achievements in the game.  Lots of code is generic
/// to all platforms.  When dealing with platform specific code the Why? should
/// be commented in the code and code changes should be placed in derived classes
/// that override, or provide new, function definitions.
/// 
/// Usage: do not instance, you acccess the achievement manager via the App services
/// singleton like this:
///     AchievementManager mgr = AppServices.Instance.AchievementManager;
///     if (mgr != null) { ... };
/// </summary>
public class AchievementManager
    : MonoBehaviour
    , IPropertyListener
    , IPrefabSystem
{
    /// <summary>
    /// Written into the Version stat by SteamAchievementManager each time stats arrive from Steam.
    /// </summary>
    protected const int kCurrentVersion = 1;

    /// <summary>
    /// Gets the singleton instance of the achivement manager
    /// </summary>
    static public AchievementManager Instance
    {
        get
        {
            // Returns null when AppServices is not up yet, so callers must null-check the result.
            AppServices services = AppServices.Instance;
            if (services != null)
            {
                return services.AchievementManager;
            }
            return null;
        }
    }

    /// <summary>
    /// Achievement and achsivement stat definitions are expected to be set by
    /// the editor's grand pooh-bah
    /// </summary>
    public AchievementSet AllAchievementPrefabs;
    public AchievementStatSet AllAchievementStatPrefabs;

    /// <summary>
    /// Holds a list of achievements that are unlocked
    /// </summary>
    private List<Achievement> m_unlockedAchievementPrefabs 
        = new List<Achievement>(16);

    /// <summary>
    /// Holds a list of achievement stats
    /// </summary>
    protected List<AchievementStat> m_achievementStats 
        = new List<AchievementStat>(8);

    /// <summary>
    /// Player component whose properties we are monitoring.  For example, we
    /// want to look at player inventory properties which tell about status of
    /// existing items and inventory evolution over a match.
    /// </summary>
    private Player m_subject;

    /// <summary>
    /// Called on start up, loads achievements
    /// </summary>
    public virtual void OnSystemCreated()
    {
        // Must come before Clear, which refuses to run while changes are locked. A derived
        // LoadAchievements may lock the manager again.
        m_allowChanges = true;

        // Clear runs before LoadAchievements so that loading starts from an empty unlocked list
        // and freshly created stats.
        Clear();
        LoadAchievements();
    }

    /// <summary>
    /// Resets the achievement and stat state to its original values
    /// </summary>
    public bool Clear()
    {
        // While locked, nothing is reset and the caller gets false.
        if ( !m_allowChanges )
        {
            Debug.LogErrorFormat("AchivementManager is locked, ignoring clear()");
            return false;
        }

        // Reset achievements
        m_unlockedAchievementPrefabs.Clear();

        // Destroy instances in editor or at runtime
        for (int i=0; i < m_achievementStats.Count; i++)
        {
            AchievementStat stat = m_achievementStats[i];
            // Object.Destroy only takes effect at the end of the frame. Detaching first keeps the
            // dying instance from staying under the manager next to its replacement.
            stat.gameObject.transform.parent = null;
            UnityEngine.Object.Destroy( stat.gameObject );
        }

        // Must be emptied before recreation. Otherwise createStat's getStat lookup would find the
        // old, destroyed instance and return it instead of making a new one.
        m_achievementStats.Clear();

        // Recreate stats
        for ( int i=0; i < AllAchievementStatPrefabs.Count; i++)
        {
            AchievementStat prefab = AllAchievementStatPrefabs[i];
            if (prefab != null)
            {
                createStat(prefab.StatId);
            }
        }

        return true;
    }

    /// <summary>
    /// Resets all achievements and achievement stats locally.
    /// Overriden in derived classes to to also, for example, clear achievements and
    /// acheivement stats at the platform specific level if needed (e.g. Steam)
    /// </summary>
    public virtual bool Reset()
    {    
        // Returns false with no change when the manager is locked.
        if ( !Clear() )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Loads achievements from storage (local, steam). Note that this must be
    /// overriden to implement loading from other storage platforms (e.g. steam).
    /// </summary>
    public virtual bool LoadAchievements()
    {
        // There is no storage at this level. Returning true lets overrides that call base carry
        // on.
        return true;
    }

    /// <summary>
    /// Saves the achievements to storage (local, steam).  This function must
    /// be overriden to impelement proper storage on non-player prefs platforms.
    /// </summary>
    /// <returns></returns>
    protected virtual bool saveAchievements()
    {
        // Does nothing here, and callers ignore the result.
        return true;
    }


    /// <summary>
    /// Gets an Achievement prefab based on an identifier
    /// </summary>
    /// <param name="achievementId"></param>
    /// <returns></returns>
    private Achievement getAchievementPrefab( Achievement.Id achievementId )
    {
        // Linear search in which the first prefab with a matching id wins. Returns null when no
        // prefab has that id.
        for ( int i = 0; i < AllAchievementPrefabs.Count; i++ )
        {
            Achievement prefab = AllAchievementPrefabs[i];
            if ( prefab != null && (prefab.AchivementId == achievementId) )
            {
                return prefab;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns whether or not an achievement is unlocked
    /// </summary>
    /// <param name="achievementId"></param>
    /// <returns></returns>
    public bool IsUnlocked( Achievement.Id achievementId )
    {
        // An id with no prefab becomes null, which logs an error and reads as not unlocked.
        return IsUnlocked( getAchievementPrefab(achievementId) );
    }

    /// <summary>
    /// Returns whether or not an achievement is unlocked given its prefab definition.
    /// Generates an error (if needed) if the prefab is invlid
    /// </summary>
    /// <param name="prefab"></param>
    public bool IsUnlocked( Achievement prefab )
    {
        if ( prefab == null )
        {
            Debug.LogErrorFormat( "Invalid achievment prefab" );
            return false;
        }
        // Membership is by the prefab object stored in UnlockAchievement, not by id.
        return m_unlockedAchievementPrefabs.Contains(prefab);
    }

    /// <summary>
    /// Alternative unlock achievement function given an achievement ID.
    /// Uses the ID to find the achievement prefab and then passes it back
    /// to the primary overload.
    /// </summary>
    /// <param name="achievementId">Achievement enum value</param>
    /// <param name="save">true to save achievements, false if not</param>
    public void UnlockAchievement( Achievement.Id achievementId, bool save = true )
    {
        Achievement prefab = getAchievementPrefab( achievementId );
        // An unknown id gives a null prefab, which the other overload logs and ignores.
        UnlockAchievement( prefab, save );
    }

    /// <summary>
    /// Outputs a messages to the debug console and to unity logging
    /// </summary>
    /// <param name="text">Text to output</param>
    private void message(string text)
    {
        Debug.Log(text);
        GConsole.Log(text, true);
    }

    /// <summary>
    /// Unlocks an achievement locally.  Overriden in derived classes to
    /// also unlock achievement on platform storage.
    /// </summary>
    /// <param name="prefab">Prefab defining the achievement to unlock</param>
    /// <param name="save">true to save achievements, false if not</param>
    public virtual void UnlockAchievement( Achievement prefab, bool save = true )
    {

        if ( prefab == null )
        {
            Debug.LogErrorFormat( "Invalid achievment prefab" );
            return;
        }
        
        // The null check comes first so the lock message can name the prefab.
        if ( !m_allowChanges )
        {
            Debug.LogErrorFormat("AchivementManager is locked, ignoring unlock of {0}", prefab);
            return;
        }

        // A duplicate unlock is logged as an error. The event handlers below test IsUnlocked first
        // to avoid it.
        if ( m_unlockedAchievementPrefabs.Contains( prefab ) )
        {
            Debug.LogErrorFormat( "Achievement {0} is already unlocked", prefab );
            return;
        }

        m_unlockedAchievementPrefabs.Add( prefab );

        message(String.Format("Achievement {0} unlocked", prefab));

        if ( save )
        {
            saveAchievements();
        }
    }

    /// <summary>
    /// Gets an Achievement Stat prefab based on an identifier
    /// </summary>
    /// <param name="statId"></param>
    /// <returns></returns>
    private AchievementStat getStatPrefab( AchievementStat.Id statId )
    {
        for ( int i = 0; i < AllAchievementStatPrefabs.Count; i++ )
        {
            AchievementStat prefab = AllAchievementStatPrefabs[i];
            if ( prefab != null && (prefab.StatId == statId) )
            {
                return prefab;
            }
        }
        return null;
    }    

    /// <summary>
    /// Creates an instance stat based on the prefab which will be tracked locally and read/write
    /// from the platform layer (e.g. Steam) as early in the app life cycle as possible.
    /// </summary>
    /// <param name="statId">Enumeration iwht stat ids defined in editor</param>
    /// <returns>instance of the new stat state</returns>
    private AchievementStat createStat( AchievementStat.Id statId )
    {
        // If we find a stat instance by its id then go away we are done
        AchievementStat instance = getStat( statId );
        // A repeated creation logs an error but still returns the existing instance, so callers
        // get a usable stat.
        if ( instance != null )
        {
            Debug.LogErrorFormat("Stat {0} already created", statId );
            return instance;
        }

        // Find stat prefab
        AchievementStat prefab = getStatPrefab( statId );
        if ( prefab == null)
        {
            Debug.LogErrorFormat( "Unable to find stat prefab for id {0}", statId );
            return null;
        }

        // Instantiate the stat prefab
        instance = UnityEngine.Object.Instantiate(prefab);
        if ( instance == null )
        {
            Debug.LogErrorFormat( "Unable to instance state from prefab {0}", prefab );
            return null;
        }

        // Stat instances are children of the manager. Clear detaches and destroys them.
        instance.transform.parent = transform;
        instance.transform.localPosition = Vector3.zero;

        m_achievementStats.Add(instance);

        return instance;
    }

    /// <summary>
    /// Finds the stat instance given its key, or null if not found
    /// </summary>
    /// <param name="statId"></param>
    /// <returns></returns>
    protected AchievementStat getStat(AchievementStat.Id statId)
    {
        for ( int i=0; i < m_achievementStats.Count; i++ )
        {
            AchievementStat stat = m_achievementStats[i];
            if ( stat.StatId == statId )
            {
                return stat;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the stat by its id or creates a new stat
    /// </summary>
    /// <param name="statId"></param>
    /// <returns>the found or created stat</returns>
    private AchievementStat findOrCreateStat( AchievementStat.Id statId )
    {
        AchievementStat stat = getStat(statId);
        if ( stat == null )
        {
            // Stats are normally created in Clear. This covers one missing from the list, but it
            // still needs a prefab in AllAchievementStatPrefabs.
            stat = createStat(statId);
        }

        // If we still don't have a valid instance generate an error..this is pretty bad
        if ( stat == null )
        {
            Debug.LogErrorFormat("Error setting stat {0}", statId );
            return null;
        }

        return stat;
    }

    /// <summary>
    /// Increments an integer statistic and stores it on the platform layer as well as
    /// locally
    /// </summary>
    /// <param name="statId">ENum key that identifies the stat</param>
    public virtual bool StatIncrement( AchievementStat.Id statId )
    {
        // I dont think this will be true but this saves the store but in the future
        // if anyone wants to do stats after the match why not get them recorded :).
        if ( !m_allowChanges )
        {
            Debug.LogErrorFormat("AchivementManager is locked, ignoring stat increment for {0}", statId);
            return false;
        }

        AchievementStat instance = findOrCreateStat(statId);
        if ( instance == null )
        {
            Debug.LogErrorFormat("Error increment stat {0}", statId );
            return false;
        }

        // Returns false for a non-Integer stat, in which case nothing is saved.
        bool changed = instance.Increment();

        // If a change occured save it back to the platform
        if ( changed )
        {
            saveAchievements();
        }
 
        return changed;
    }

    /// <summary>
    /// Completely sets an integer value for a stat
    /// </summary>
    /// <param name="statId">ENum key that identifies the stat</param>
    /// <param name="intValue">integer value to set into the stat</param>
    /// <param name="save">true to save the acheievement, false to not save</param>
    public virtual bool SetStatInt( AchievementStat.Id statId, int intValue, bool save = true )
    {
        // I dont think this will be true but this saves the store but in the future
        // if anyone wants to do stats after the match why not get them recorded :).
        if ( !m_allowChanges )
        {
            Debug.LogErrorFormat("AchivementManager is locked, ignoring stat change for {0}", statId);
            return false;
        }


        AchievementStat instance = findOrCreateStat( statId );
        if ( instance == null )
        {
            Debug.LogErrorFormat("Error setting stat {0}", statId );
            return false;
        }

        // SetInt reports true whenever the type matches, even for the same value. So each accepted
        // set logs, and saves when asked.
        bool changed = instance.SetInt( intValue );

        // If a change occured save it back to the platform
        if ( changed )
        {
            message(String.Format("Achievement stat {0} set to {1}", statId, instance.IntValue));
            if ( save )
            {
                saveAchievements();
            }
        }

        return changed;
    }

    /// <summary>
    /// Completely sets an float value for a stat
    /// </summary>
    /// <param name="statId">ENum key that identifies the stat</param>
    /// <param name="floatValue">float value to set into the stat</param>
    /// <param name="save">true tos ave the acheievement, false to not save</param>
    public virtual bool SetStatFloat( AchievementStat.Id statId, float floatValue, bool save = true )
    {
        // I dont think this will be true but this saves the store but in the future
        // if anyone wants to do stats after the match why not get them recorded :).
        if ( !m_allowChanges )
        {
            Debug.LogErrorFormat("AchivementManager is locked, ignoring stat change for {0}", statId);
            return false;
        }

        AchievementStat instance = findOrCreateStat( statId );
        if ( instance == null )
        {
            Debug.LogErrorFormat("Error setting stat {0}", statId );
            return false;
        }

        bool changed = instance.SetFloat( floatValue );

        // If a change occured save it back to the platform
        if ( changed )
        {
            message(String.Format("Achievement stat {0} set to {1}", statId, instance.FloatValue));
            if ( save )
            {
                saveAchievements();
            }
        }

        return changed;
    }

    /// <summary>
    /// Sets a player as the "subject" of the achievement manager, later on we will watch
    /// inventory properties of the subject.  This is how achievements for items are tracked.
    /// </summary>
    /// <param name="player"></param>
    public void SetSubject(Player player)
    {
        // Same player: returning early keeps the listener from being registered twice.
        if (m_subject == player)
        {
            return;
        }

        if ( m_subject != null )
        {
            // Unregisters from the previous player so their property changes stop reaching
            // OnPropertyChanged.
            m_subject.Properties.AddOrRemoveListener(this, false);
        }

        // Null is allowed and simply leaves no subject being watched.
        m_subject = player;

        if ( m_subject != null )
        {
            m_subject.Properties.AddOrRemoveListener(this, true);
        }

    }

    /// <summary>
    /// Call when items are picked up.  This is the best way I could figuyre out how to track
    /// achievements around item pickup.
    /// </summary>
    public void OnPickup(Item item)
    {
        if ( item == null )
        {
            return;
        }

        // First test our non important achievements
        for ( int i = 0; i < AllAchievementPrefabs.Count; i++ )
        {
            Achievement prefab = AllAchievementPrefabs[i];
            if ( prefab != null )
            {
                // Skips achievements that are already unlocked, which avoids the duplicate-unlock
                // error and repeat saves.
                if ( IsUnlocked(prefab) )
                {
                    continue;
                }

                // Only PickupQuality triggers are evaluated, matched by quality prefab reference.
                // Items without a quality never unlock anything.
                if ( prefab.AchievementTrigger == Achievement.Trigger.PickupQuality )
                {
                    Quality quality = item.QualityPrefab;
                    if ( quality != null )
                    {
                        if ( (prefab.TriggerParamQualityPrefab == quality) )
                        {
                            UnlockAchievement(prefab);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// To be called by the corrosive hallucination death destructable when the player
    /// kills corrosive hallucinations.  Puts the count in the "stat" achievement track
    /// so that as the game is played they can get some kind of achievement for
    /// severly stupid gameplay.
    /// </summary>
    public void OnHallucinationKilled()
    {
        StatIncrement( AchievementStat.Id.HallucinationKilledCount );
    }

    /// <summary>
    /// To be called by the mimic controller when the player discovers a mimic.
    /// Puts the number of discovered mimics in the achievement "stat" database
    /// so that it stats track.
    /// </summary>
    public void OnMimicDiscovered()
    {
        StatIncrement( AchievementStat.Id.MimicDiscoveredCount );
    }

    /// <summary>
    /// Call when new followers show up.  Lets us aquire pets.
    /// </summary>
    /// <param name="follower"></param>
    public void OnFollowerdAdded( Follower follower )
    {
        if (follower == null)
        {
            Debug.LogErrorFormat( "Invalid follower param" );
            return;
        }

        // hello pet!
        if (follower.IsPet && !IsUnlocked(Achievement.Id.Pet) )
        {
            // Guarded by IsUnlocked so a second pet does not log a duplicate unlock.
            UnlockAchievement(Achievement.Id.Pet);
        }
    }

    /// <summary>
    /// Call on player death to get achievements based on the player's recent play.
    /// </summary>
    /// <param name="player"></param>
    public void OnPlayerDeath(Player player)
    {
        if ( player == null )
        {
            Debug.LogErrorFormat("Invalid player");
            return;
        }

        // Better be my subject!
        if ( m_subject != player )
        {
            // Deaths of any player other than the current subject are ignored. This includes every
            // death when no subject is set.
            Debug.LogErrorFormat("Expected player {0} to be the subject of achievement manager, but instead the subject is {1}", player, m_subject );
            return;
        }

        // OK, so, first lets see if we are on the hook for an accomplishment for dieing with 
        // a health potion on person
        // 
        // Get the count of healing potions
        if ( !IsUnlocked(Achievement.Id.DieHealthPotion) )
        {
            // Counts only healing items carried on the person, as identified by LootManager's
            // HealingItemPrefab. Any count of at least 1 qualifies.
            int count = player.Inventories.GetCountOfType( LootManager.Instance.HealingItemPrefab, Inventory.Filter.OnPerson, null );
            if ( count > 0  )
            {
                UnlockAchievement(Achievement.Id.DieHealthPotion);
            }
        }
    }

    /// <summary>
    /// Call on kill to get achievements
    /// </summary>
    /// <param name="actorPrefab"></param>
    public void OnKill( Actor actorPrefab )
    {
        if (actorPrefab == null )
        {
            Debug.LogErrorFormat("Invalid actor prefab for achievement on kill evaluation");
            return;
        }

        // Kill triggers match by actor prefab reference, so callers must pass the prefab rather
        // than a spawned instance.
        for ( int i = 0; i < AllAchievementPrefabs.Count; i++ )
        {
            Achievement prefab = AllAchievementPrefabs[i];
            if ( prefab != null )
            {
                if ( IsUnlocked(prefab) )
                {
                    continue;
                }

                if ( prefab.AchievementTrigger == Achievement.Trigger.Kill )
                {
                    if ( (prefab.TriggerParamActorPrefab == actorPrefab) )
                    {
                        UnlockAchievement(prefab);
                    }
                }
            }
        }

        // The greedling count increases on every greedling kill, whether or not an achievement
        // unlocked above.
        if ( actorPrefab == CombatManager.Instance.GreedlingPrefab )
        {
            StatIncrement( AchievementStat.Id.GreedlingKilledCount );
        }
    }

    /// <summary>
    /// Called when player properties are changed.  This is the entrypoint for player
    /// evolution achievements, we want to know if someone ever attained a certain
    /// number of weapon quality levels or something like that
    /// </summary>
    /// <param name="change"></param>
    public void OnPropertyChanged( PropertyChange change )
    {
        // Although property changes can be anything we are currently only checking
        // achievements on int property changes.
        if ( change.PropertyDef.IsIntValue() )
        {
            // The threshold is inclusive. With TriggerParamPropertyInt = 5, a value of 5 unlocks
            // and 4 does not. A later drop below the threshold never relocks, because unlocked
            // entries are skipped.
            for ( int i = 0; i < AllAchievementPrefabs.Count; i++ )
            {
                Achievement prefab = AllAchievementPrefabs[i];
                if ( prefab != null )
                {
                    // If unlocked don't bother checking!
                    if ( IsUnlocked( prefab ) )
                    {
                        continue;                    
                    }

                    // Lower quanity does not matter
                    if ( (prefab.TriggerParamPropertyDef == change.PropertyDef) &&
                          (prefab.AchievementTrigger == Achievement.Trigger.IntPropertyAtLeast) &&
                          (change.Value.Int >= prefab.TriggerParamPropertyInt) )
                    {
                        UnlockAchievement(prefab);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Sets locking value to allow achievement changes
    /// changes decoupled because it was painful to deal with achievement manager
    /// Awake() method because of all the early init order dependencies and automated
    /// unit testings in editor which was causing sever recompiles (thus long refreshes
    /// and AssetDatabase issues requiring the plugin to be renamed, validation restarted, etc.)
    /// </summary>
    protected void allowChanges(bool allow)
    {
        // While false, Clear, Reset, UnlockAchievement and the stat setters all refuse and log.
        m_allowChanges = allow;
    }

    protected bool m_allowChanges;
}
