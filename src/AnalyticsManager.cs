using UnityEngine;

/// <summary>
/// The game's wrapper of an analytics service: it logs the events it is given; nothing is sent
/// anywhere.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager Instance
    {
        get { return Director.Instance.AnalyticsManager; }
    }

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
        Debug.Log("Analytics: " + analyticsEvent);
    }
}
