using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// App-wide services and switches that outlive any one game.
/// </summary>
public class AppServices : MonoBehaviour
{
    public bool CheatsEnabled;
    public bool DebugUIVisible;
    public bool FeedbackReminderEnabled;
    public int FeedbackReminderEveryDungeonCount;
    public CrashReporter CrashReporterPrefab;
    /// <summary>
    /// The achievement manager is made from the Steam one when Steam is running; with no prefab
    /// there is none.
    /// </summary>
    public AchievementManager AchievementManagerPrefab;
    public SteamAchievementManager SteamAchievementManagerPrefab;

    public static AppServices Instance { get; private set; }

    public AppSettings Settings { get; private set; }
    public CrashReporter CrashReporter { get; private set; }
    public AchievementManager AchievementManager { get; private set; }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Settings = new AppSettings();
        CrashReporter = PrefabSystem.InstanceSystem(CrashReporterPrefab, gameObject);
        AchievementManager achievementManagerPrefab = SteamManager.IsInitialized ? SteamAchievementManagerPrefab : AchievementManagerPrefab;
        AchievementManager = (achievementManagerPrefab != null) ? PrefabSystem.InstanceSystem(achievementManagerPrefab, gameObject) : null;
    }

    /// <summary>
    /// The folder the player's saves and records live in.
    /// </summary>
    public static string GetPersistantSaveDataFolder()
    {
        return Application.persistentDataPath;
    }
}
