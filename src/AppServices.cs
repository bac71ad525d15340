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

    public static AppServices Instance { get; private set; }

    public AppSettings Settings { get; private set; }
    public CrashReporter CrashReporter { get; private set; }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Settings = new AppSettings();
        CrashReporter = PrefabSystem.InstanceSystem(CrashReporterPrefab, gameObject);
    }

    /// <summary>
    /// The folder the player's saves and records live in.
    /// </summary>
    public static string GetPersistantSaveDataFolder()
    {
        return Application.persistentDataPath;
    }
}
