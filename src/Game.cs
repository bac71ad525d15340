using System;
using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// The game in play: its clock, its random source and the systems that live as long as it does.
/// It exists from boot; until a game is started it sits at the title with IsPlaying false.
/// </summary>
public class Game : MonoBehaviour
{
    public static Game Instance { get; private set; }

    /// <summary>
    /// True from the start of a game until it quits to the title.
    /// </summary>
    public static bool IsPlaying
    {
        get { return Instance != null && Instance.m_playing; }
    }

    private bool m_playing;

    public PropertyDefinitionManager PropertyDefinitionManagerPrefab;
    public PropertyManager PropertyManagerPrefab;
    public ProgressionManager ProgressionManagerPrefab;
    public CombatManager CombatManagerPrefab;
    public ActorManager ActorManagerPrefab;
    public LootManager LootManagerPrefab;

    /// <summary>
    /// The save file this game was last saved to or loaded from, and its slot (-1: none yet).
    /// </summary>
    private SaveGame m_saveGame;
    private int m_saveSlot = -1;

    public System.Random Random { get; private set; }

    /// <summary>
    /// Game time: it advances by each frame's time.
    /// </summary>
    public GameTime CurrentTime { get; private set; }

    public GameSettings Settings { get; private set; }

    public GameStats GameStats { get; private set; }

    public LevelChainCollection LevelChains { get; private set; }

    public QuestManager QuestManager { get; private set; }

    public PropertyDefinitionManager PropertyDefinitionManager { get; private set; }
    public PropertyManager PropertyManager { get; private set; }
    public ProgressionManager ProgressionManager { get; private set; }
    public CombatManager CombatManager { get; private set; }

    public ActorManager ActorManager { get; private set; }
    public LootManager LootManager { get; private set; }

    void Awake()
    {
        Instance = this;
        Random = new System.Random();
        CurrentTime = GameTime.Zero;

        Settings = new GameObject().AddComponent<GameSettings>();
        Settings.Initialize(this);
        GameStats = new GameStats();
        LevelChains = new LevelChainCollection(this);
        QuestManager = gameObject.AddComponent<QuestManager>();
        PropertyDefinitionManager = PrefabSystem.InstanceSystem(PropertyDefinitionManagerPrefab, gameObject);
        PropertyManager = PrefabSystem.InstanceSystem(PropertyManagerPrefab, gameObject);
        ProgressionManager = PrefabSystem.InstanceSystem(ProgressionManagerPrefab, gameObject);
        CombatManager = PrefabSystem.InstanceSystem(CombatManagerPrefab, gameObject);
        ActorManager = PrefabSystem.InstanceSystem(ActorManagerPrefab, gameObject);
        LootManager = PrefabSystem.InstanceSystem(LootManagerPrefab, gameObject);
    }

    void Update()
    {
        CurrentTime += TimeSpan.FromSeconds(Time.deltaTime);
    }

    void OnApplicationPause(bool paused)
    {
        GameStats.OnApplicationPause(paused);
    }

    /// <summary>
    /// Layout: settings, stats, the actor id counter, level chains.
    /// </summary>
    public bool Transfer(GameArchive archive)
    {
        if (!Settings.Transfer(archive))
        {
            return false;
        }
        GameStats.Transfer(archive);
        return ActorManager.Transfer(archive) && LevelChains.Transfer(archive);
    }

    /// <summary>
    /// Saves to this game's slot (the lowest free one the first time) through a temporary file,
    /// which replaces the old file only once it is complete. Maps not in play are copied from the
    /// previous save.
    /// </summary>
    public bool Save()
    {
        SaveGame saveGame = new SaveGame(m_saveSlot, null, m_saveGame, true);
        MapBase map = MapBase.Instance;
        if (map != null)
        {
            saveGame.Markers.SetCurrentLevelDetails(map.Level);
        }
        saveGame.Markers.SetPermaDead(false);
        GameStats.SweepCurrentSessionTime();

        if (!saveGame.Transfer(Archive.Mode.Write, this))
        {
            saveGame.DeleteFile();
            return false;
        }

        SaveGame previous = m_saveGame;
        if (previous != null && !previous.AddFileExtension(SaveGame.MoveExtension))
        {
            saveGame.DeleteFile();
            return false;
        }
        if (!saveGame.MakePermanent())
        {
            return false;
        }
        if (previous != null)
        {
            previous.DeleteFile();
            saveGame.ClearPreviousSaveGame();
        }

        m_saveGame = saveGame;
        m_saveSlot = saveGame.SlotIndex;
        Debug.Log("Saved game to " + saveGame.Filename);
        return true;
    }
}
