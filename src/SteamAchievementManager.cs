using UnityEngine;
using AssemblyCSharp;
using Steamworks;


/// <summary>
/// Specialized version of achievement manager based base class that
/// stores achievements on the steam achievement platform.
/// 
/// Steam achievements and stats are defined on steams site and are matched
/// by the names of the achievement and stat ids.  See SteamUserStats.GetAchievement(),
/// etc. and the setters.
/// </summary>
public class SteamAchievementManager : AchievementManager
{
    /// <summary>
    /// Called on start up for Steam specific versio of achievement manager
    /// </summary>
    public override void OnSystemCreated()
    {
        // The base call reaches the overridden LoadAchievements, which locks the manager and
        // requests stats. The handlers below must be registered before Steam next runs its
        // callbacks, or that response is lost.
        base.OnSystemCreated();

        if ( SteamManager.IsInitialized )
        {
            // Kept so the handlers can ignore callbacks for other game ids.
            m_appId = SteamUtils.GetAppID();
            // Held in fields so the registrations stay alive for the manager's lifetime.
            m_onUserStatsReceived = 
                Callback<UserStatsReceived_t>.Create( onUserStatsReceived );
            m_onUserStatsStored = 
                Callback<UserStatsStored_t>.Create( onUserStatsStored );
            m_onAchievementStored = 
                Callback<UserAchievementStored_t>.Create( onAchievementStored );
        }
    }

    /// <summary>
    /// Resets all achievements and acheivement stats at the steam and local level
    /// </summary>
    public override bool Reset()
    {    
        // Without Steam, this returns false and local state is left as is, unlike the base Reset.
        if ( !SteamManager.IsInitialized )
        {
            return false;
        }

        // The lock is checked before wiping Steam, since the local Clear would refuse anyway and
        // the two would fall out of step.
        if ( !m_allowChanges )
        {
            Debug.LogErrorFormat("AchivementManager is locked, ignoring reset in steam achievement manager");
            return false;
        }

        // Reset stats and achievements on Steam
        SteamUserStats.ResetAllStats( true );

        // Reset locally
        bool reset = base.Reset();
        if ( reset )
        {
            // Pushes the freshly recreated local stats to Steam and commits them.
            storeAllStats();
        }

        return reset;
    }

    /// <summary>
    /// Saves all known stats to steam platform
    /// </summary>
    private bool storeAllStats()
    {
        // Not initialized?  close eyes and pretend it never happened
        if ( !SteamManager.IsInitialized )
        {
            return false;
        }

        // Update achievement stats on steam from the local set
        for ( int i=0; i < m_achievementStats.Count; i++ )
        {
            AchievementStat stat = m_achievementStats[i];
            storeStat( stat.StatId );
        }

        // Store stats on steam server
        SteamUserStats.StoreStats();

        return true;
    }

    /// <summary>
    /// Unlocks an achievement locally and stores it on Steam
    /// </summary>
    /// <param name="prefab">Prefab defining the achievement to unlock</param>
    /// <param name="save">true to save achievements, false if not</param>
    public override void UnlockAchievement( Achievement prefab, bool save = true )
    {
        // Let the base class attempt unlock first
        base.UnlockAchievement(prefab, save);

        // Only store on steam if the caller wants it saved and steam is initialized
        if ( save && prefab != null && SteamManager.IsInitialized )
        {
            // Update local achievement stat on steam
            SteamUserStats.SetAchievement( prefab.AchivementId.ToString() );

            // ok, this should be good enough to store it
            storeAllStats();
        }

        
    }

    /// <summary>
    /// Updates Steam stat state from local "model" (to take advantage of local processing
    /// of certain stat types like moving averages).  Save to Steam platform must occur 
    /// outside this method.
    /// </summary>
    /// <param name="statId">ID of the stat to save</param>
    /// <returns></returns>
    private bool storeStat( AchievementStat.Id statId )
    {
        // Get the stat instance...somebody else created it
        AchievementStat instance = getStat( statId );
        if ( instance == null )
        {
            Debug.LogErrorFormat("Unable to find stat instance when storing {0}", statId );
            return false;
        }

        // Not initialized?  close eyes and pretend it never happened (see local save call).
        if ( !SteamManager.IsInitialized )
        {
            return false;
        }

        // Stat the stat on steam, we do casting magic in a ghetto kind of way.
        bool success = false;
        // The enum name is the Steam stat name, so renaming an Id changes which Steam stat is
        // written.
        string steamStatName = instance.StatId.ToString();
        // Value types other than Integer and Float are not sent and report false.
        switch( instance.Value )
        {
            case AchievementStat.ValueType.Integer:
                success = SteamUserStats.SetStat(steamStatName, instance.IntValue);
                break;
                
            case AchievementStat.ValueType.Float:
                success = SteamUserStats.SetStat(steamStatName, instance.FloatValue);
                break;
        }

        return success;
    }

    /// <summary>
    /// Increments an integer statistic and stores it on the platform layer as well as
    /// locally
    /// </summary>
    /// <param name="statId">ENum key that identifies the stat</param>
    public override bool StatIncrement( AchievementStat.Id statId )
    {
        bool incremented = base.StatIncrement(statId);

        // If a change occured save it back to the platform
        if ( incremented )
        {
            // Pushes every local stat, not just the incremented one, and commits.
            storeAllStats();
        }
 
        return incremented;
    }

    /// <summary>
    /// Completely sets an integer value for a stat
    /// </summary>
    /// <param name="statId">ENum key that identifies the stat</param>
    /// <param name="intValue">integer value to set into the stat</param>
    /// <param name="save">true to sve the acheievement, false to not save</param>
    public override bool SetStatInt( AchievementStat.Id statId, int intValue, bool save = true )
    {
        bool set = base.SetStatInt(statId, intValue, save);

        // If a change occured save it back to the platform
        if ( set && save )
        {
            // Skipped during loading, where save is false.
            storeAllStats();
        }

        return set;
    }

    /// <summary>
    /// Completely sets an float value for a stat
    /// </summary>
    /// <param name="statId">ENum key that identifies the stat</param>
    /// <param name="floatValue">float value to set into the stat</param>
    /// <param name="save">true tos ave the acheievement, false to not save</param>
    public override bool SetStatFloat( AchievementStat.Id statId, float floatValue, bool save = true )
    {
        bool set = base.SetStatFloat(statId, floatValue, save);

        // If a change occured save it back to the platform
        if ( set && save )
        {
            storeAllStats();
        }

        return set;
    }

    /// <summary>
    /// Loads achievements from steam.  At the time of this writing I am curious if Steam
    /// is doing all this stuff lazily... if so then there is no need to early init stat and
    /// achievements because it will just be populated at the app level when needed...ugh!
    /// </summary>
    public override bool LoadAchievements()
    {
        if ( !base.LoadAchievements() )
        {
            return false;
        }

        // Request the latest stats from Steam
        if ( SteamManager.IsInitialized )
        {
            // Stays locked until Steam answers, so nothing changes locally before Clear replaces
            // it with Steam's state. Without Steam no answer comes, so it is not locked.
            allowChanges(false);
            SteamUserStats.RequestCurrentStats();
        }

        return true;
    }

    /// <summary>
    /// Invoked when steam has responded with the latest achievement state. This is
    /// where we do primary init of our achievements and stats.
    /// </summary>
    /// <param name="callbackData"></param>
    private void onUserStatsReceived( UserStatsReceived_t callbackData )
    {
        if (!SteamManager.IsInitialized)
        {
            return;
        }

        // The app id and the callback's game id are compared as uint.
        if ((uint)m_appId == callbackData.m_nGameID)
        {
            if ( callbackData.m_eResult != EResult.k_EResultOK )
            {
                Debug.LogErrorFormat( "RequestStats failed, result = {0}", callbackData.m_eResult );
                // No state comes from Steam, so the local one is kept and changes go on.
                allowChanges(true);
                return;
            }

            Debug.Log( "Received stats and achievements from Steam\n" );
            // Must unlock before Clear, which refuses while locked.
            allowChanges(true);

            // Reset ourselves because steam is our true source of state now
            Clear();

            // First pull in the list of local achievements
            for ( int i = 0; i < AllAchievementPrefabs.Count; i++ )
            {
                Achievement prefab = AllAchievementPrefabs[i];
                if ( prefab != null)
                {
                    bool unlocked = false;

                    bool success = SteamUserStats.GetAchievement(prefab.AchivementId.ToString(), out unlocked);
                    if ( success )
                    {
                        // If the achievemnt is unlocked then unlock it loccaly
                        if ( unlocked )
                        {
                            // save: false avoids re-sending an achievement Steam already reports
                            // as unlocked.
                            UnlockAchievement(prefab, save: false);
                        }
                    }
                    else
                    {
                        // The achievement name is the enum name of AchivementId, which must exist
                        // on the Steam side.
                        Debug.LogErrorFormat("SteamUserStats.GetAchievement() failed for {0}, is it registered in the Steam Partner site?", prefab);
                    }
                }
            }

            // Now pull in the statistic values
            for ( int i = 0; i < AllAchievementStatPrefabs.Count; i++ )
            {
                AchievementStat prefab = AllAchievementStatPrefabs[i];
                if ( prefab != null)
                {
                    switch( prefab.Value )
                    {
                        case AchievementStat.ValueType.Integer:
                        {
                            int statValue = 0;
                            bool success = SteamUserStats.GetStat( prefab.StatId.ToString(), out statValue );
                            if ( success )
                            {
                                // save: false skips storeAllStats, so loading does not write each
                                // value straight back.
                                SetStatInt( prefab.StatId, statValue, save: false );
                            }
                        }
                        break;
                    
                        case AchievementStat.ValueType.Float:
                        {
                            float statValue = 0;
                            bool success = SteamUserStats.GetStat( prefab.StatId.ToString(), out statValue );
                            if ( success )
                            {
                                SetStatFloat( prefab.StatId, statValue, save: false );
                            }
                        }
                        break;
                    }
                }
            }

            // this will be point to go online and see what has changed in case the build is different
            SetStatInt( AchievementStat.Id.Version, kCurrentVersion );
        }
    }

    /// <summary>
    /// Invoked when we store stats on steam.  Derived from example somewhere online but
    /// seems to be working, and provides logging if needed.
    /// </summary>
    private void onUserStatsStored( UserStatsStored_t callbackData )
    {
        if ( (uint)m_appId == callbackData.m_nGameID )
        {
            if ( callbackData.m_eResult == EResult.k_EResultOK )
            {
                Debug.Log("StoreStats - success");
            }
            else if ( callbackData.m_eResult == EResult.k_EResultInvalidParam )
            {
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                Debug.Log("StoreStats - some failed to validate");
                // Fake up a callback here so that we re-load the values.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                // Steam has reverted the rejected values. Re-running the receive handler reloads
                // local state from Steam. That reload also stores stats again.
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (uint)m_appId;
                onUserStatsReceived( callback );
            }
            else 
            {
                Debug.Log("StoreStats - failed, " + callbackData.m_eResult);
            }
        }
    }

    /// <summary>
    /// Invoked when steam achievements are stored on its platform.  Keeping aroudn in
    /// case right now the steam achievement calls are a little weird to me.
    /// </summary>
    /// <param name="callbackData"></param>
    private void onAchievementStored( UserAchievementStored_t callbackData )
    {
        if ( (uint)m_appId == callbackData.m_nGameID )
        {
            // A maximum progress of 0 means a full unlock. Otherwise this is a progress
            // notification.
            if ( callbackData.m_nMaxProgress == 0 )
            {
                Debug.Log("Achievement '" + callbackData.m_rgchAchievementName + "' unlocked!" );
            }
            else
            {
                Debug.Log("Achievement '" + callbackData.m_rgchAchievementName + "' progress callback, (" + callbackData.m_nCurProgress + "," + callbackData.m_nMaxProgress + ")");
            }
        }
    }

    // Our GameID (id of game)
    private AppId_t m_appId;
    private Callback<UserStatsReceived_t> m_onUserStatsReceived;
    private Callback<UserStatsStored_t> m_onUserStatsStored;
    private Callback<UserAchievementStored_t> m_onAchievementStored;
}
