using AssemblyCSharp;
using System;
using UnityEngine;

/// <summary>
/// Keeps track of all game stats.
/// </summary>
public class GameStats : ICloneable
{
    public enum PlayTime
    {
        /// <summary>
        /// Current elapsed play time for this play session (since last load).
        /// </summary>
        Current,
        /// <summary>
        /// Total elapsed play time since a new game was started.
        /// </summary>
        Total,
        /// <summary>
        /// Elapsed play saved in save game.  Doesn't include the current runtime play session time.
        /// </summary>
        Saved
    }
    /// <summary>
    /// MinValue marks that no session has started. Current then reports zero.
    /// </summary>
    private DateTime m_playSessionStartTime = DateTime.MinValue;
    public TimeSpan SavedPlayTime;

    public int TurnsTaken;
    public int StepsTaken;
    public int EnemiesKilled;
    public int ItemsPickedUp;
    public int GoldAcquired;
    public int LevelChainsEntered;
    public int DungeonLevelChainsEntered;
    public int NumDeaths;

    private bool m_moveSessionStartOnPauseResume;
    private DateTime m_pauseTime = DateTime.MinValue;

    public GameStats()
    {
    }

    public static GameStats Instance
    {
        get { return Game.Instance.GameStats; }
    }

    /// <summary>
    /// Clone also copies the private session and pause times, so the copy measures the same running
    /// session.
    /// </summary>
    public object Clone()
    {
        return new GameStats
        {
            SavedPlayTime = SavedPlayTime,
            TurnsTaken = TurnsTaken,
            StepsTaken = StepsTaken,
            EnemiesKilled = EnemiesKilled,
            ItemsPickedUp = ItemsPickedUp,
            GoldAcquired = GoldAcquired,
            LevelChainsEntered = LevelChainsEntered,
            DungeonLevelChainsEntered = DungeonLevelChainsEntered,
            NumDeaths = NumDeaths,

            m_playSessionStartTime = m_playSessionStartTime,
            m_moveSessionStartOnPauseResume = m_moveSessionStartOnPauseResume,
            m_pauseTime = m_pauseTime
        };
    }

    public void Clear()
    {
        SavedPlayTime = TimeSpan.Zero;
        TurnsTaken = 0;
        StepsTaken = 0;
        EnemiesKilled = 0;
        ItemsPickedUp = 0;
        GoldAcquired = 0;
        LevelChainsEntered = 0;
        DungeonLevelChainsEntered = 0;
        NumDeaths = 0;
        // The timestamps are cleared before the start is set to now, so a new game counts from
        // this call.
        m_pauseTime = DateTime.MinValue;
        m_playSessionStartTime = DateTime.MinValue;
        ResetPlaySessionStartTimeToNow();
    }

    /// <summary>
    /// The order of these fields is the archive layout. Only SavedPlayTime is stored, so time in
    /// the current session is lost unless SweepCurrentSessionTime runs before writing.
    /// </summary>
    public bool Transfer(Archive archive)
    {
        archive.TransferTimeSpan(ref SavedPlayTime);
        archive.TransferInt(ref TurnsTaken);
        archive.TransferInt(ref StepsTaken);
        archive.TransferInt(ref EnemiesKilled);
        archive.TransferInt(ref ItemsPickedUp);
        archive.TransferInt(ref GoldAcquired);
        archive.TransferInt(ref LevelChainsEntered);
        archive.TransferInt(ref DungeonLevelChainsEntered);

        // NumDeaths is only in archives at or after AddedDeathStats. Older saves keep the
        // in-memory value.
        if (archive.Version >= SaveGameVersion.AddedDeathStats)
        {
            archive.TransferInt(ref NumDeaths);
        }
        return true;
    }

    public void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            m_pauseTime = DateTime.Now;
            // The shift is only armed when a session has started. A MinValue start means no
            // session, and it must stay that way.
            if (m_playSessionStartTime != DateTime.MinValue)
            {
                m_moveSessionStartOnPauseResume = true;
            }
        }
        else 
        {
            if (m_moveSessionStartOnPauseResume)
            {
                // increment session start time by pause duration so it doesn't count against measured play session time
                TimeSpan pauseSpan = DateTime.Now - m_pauseTime;
                m_playSessionStartTime = m_playSessionStartTime + pauseSpan;
                m_moveSessionStartOnPauseResume = false;
            }
            m_pauseTime = DateTime.MinValue;
        }
    }

    /// <summary>
    /// Gets the time elapsed in the requested aspect.
    /// NOTE THAT TIME ELAPSED CAN ONLY BE DETERMINED DOWN TO THE SECOND (not milliseconds).
    /// </summary>
    public TimeSpan GetPlayTimeElapsed(PlayTime playTime = PlayTime.Total)
    {
        switch (playTime)
        {
            case PlayTime.Current:
                if (m_playSessionStartTime != DateTime.MinValue)
                {
                    return DateTime.Now - m_playSessionStartTime;
                }
                else
                {
                    return TimeSpan.Zero;
                }
            case PlayTime.Total:
                // Total is the saved time plus the running session. Example: 2h saved plus a 15min
                // session gives 2h15m.
                return SavedPlayTime + GetPlayTimeElapsed(PlayTime.Current);
            case PlayTime.Saved:
                return SavedPlayTime;
            default:
                Debug.LogError("Unknown play time param " + playTime);
                return TimeSpan.Zero;
        }
    }

    public void ResetPlaySessionStartTimeToNow()
    {
        m_playSessionStartTime = DateTime.Now;
    }

    public void SweepCurrentSessionTime()
    {
        // The elapsed time moves into SavedPlayTime and the start resets, so Total does not count
        // the same interval twice.
        TimeSpan timeElapsed = GetPlayTimeElapsed(PlayTime.Current);
        SavedPlayTime += timeElapsed;
        ResetPlaySessionStartTimeToNow();
    }
}
