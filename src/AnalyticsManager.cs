using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's wrapper of an analytics service: it records the events it is given and logs them;
/// nothing is sent anywhere.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    private List<string> m_events = new List<string>();

    public static AnalyticsManager Instance
    {
        get { return Director.Instance.AnalyticsManager; }
    }

    /// <summary>
    /// The events recorded so far, oldest first.
    /// </summary>
    public IList<string> Events { get { return m_events; } }

    public void NewGauntlet()
    {
        record("NewGauntlet");
    }

    public void LevelStats(Level level)
    {
        LevelStats stats = level.Stats;
        record(string.Format("LevelStats map={0} rank={1} completed={2}", level.MapId, level.Rank, stats != null && stats.Completed));
    }

    private void record(string analyticsEvent)
    {
        m_events.Add(analyticsEvent);
        Debug.Log("Analytics: " + analyticsEvent);
    }
}
