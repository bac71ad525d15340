using System;
using System.IO;
using UnityEngine;
using AssemblyCSharp;
using UnityEngine.SceneManagement;

/// <summary>
/// The game in play: its clock, its random source and the systems that live as long as it does.
/// It exists from boot; until a game is started it sits at the title with IsPlaying false.
/// </summary>
public partial class Game : MonoBehaviour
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
    public GauntletManager GauntletManagerPrefab;
    public Player PlayerPrefab;
    public ActorManager ActorManagerPrefab;
    public LootManager LootManagerPrefab;
    /// <summary>
    /// Optional: a game made without them has no tutorial and no effects.
    /// </summary>
    public Tutorial TutorialPrefab;
    public EffectManager EffectManagerPrefab;
    public InventoryManager InventoryManagerPrefab;

    /// <summary>
    /// The save file this game was last saved to or loaded from, and its slot (-1: none yet).
    /// </summary>
    private SaveGame m_saveGame;
    private int m_saveSlot = -1;

    /// <summary>
    /// The map the player is on, saved so a load returns there.
    /// </summary>
    private MapBase.MapId m_currentMapId;

    /// <summary>
    /// The game's random, seeded from the engine's, so a run the engine seeds the same plays the same.
    /// </summary>
    public System.Random Random { get; private set; }

    /// <summary>
    /// Game time: it advances by each frame's time.
    /// </summary>
    public GameTime CurrentTime { get; private set; }

    public GameSettings Settings { get; private set; }

    public GameStats GameStats { get; private set; }

    public LevelChainCollection LevelChains { get; private set; }

    public QuestManager QuestManager { get; private set; }

    public ActionManager ActionManager { get; private set; }

    public HallucinationManager HallucinationManager { get; private set; }

    public DialogManager DialogManager { get; private set; }

    /// <summary>
    /// Picks the kinds of monster new levels are populated with, favouring those not seen lately.
    /// </summary>
    public EnemySelector EnemySelector { get; private set; }

    public PropertyDefinitionManager PropertyDefinitionManager { get; private set; }
    public PropertyManager PropertyManager { get; private set; }
    public ProgressionManager ProgressionManager { get; private set; }
    public CombatManager CombatManager { get; private set; }
    public GauntletManager GauntletManager { get; private set; }

    public ActorManager ActorManager { get; private set; }
    public LootManager LootManager { get; private set; }

    public Storyline Storyline { get; private set; }

    /// <summary>
    /// Null when there is no TutorialPrefab.
    /// </summary>
    public Tutorial Tutorial { get; private set; }

    /// <summary>
    /// Null when there is no EffectManagerPrefab.
    /// </summary>
    public EffectManager EffectManager { get; private set; }

    /// <summary>
    /// Null when there is no InventoryManagerPrefab.
    /// </summary>
    public InventoryManager InventoryManager { get; private set; }

    void Awake()
    {
        Instance = this;
        Random = new System.Random(UnityEngine.Random.Range(0, int.MaxValue));
        CurrentTime = GameTime.Zero;

        Settings = new GameObject().AddComponent<GameSettings>();
        Settings.Initialize(this);
        GameStats = new GameStats();
        LevelChains = new LevelChainCollection(this);
        QuestManager = gameObject.AddComponent<QuestManager>();
        ActionManager = gameObject.AddComponent<ActionManager>();
        HallucinationManager = gameObject.AddComponent<HallucinationManager>();
        DialogManager = gameObject.AddComponent<DialogManager>();
        EnemySelector = gameObject.AddComponent<EnemySelector>();
        PropertyDefinitionManager = PrefabSystem.InstanceSystem(PropertyDefinitionManagerPrefab, gameObject);
        PropertyManager = PrefabSystem.InstanceSystem(PropertyManagerPrefab, gameObject);
        ProgressionManager = PrefabSystem.InstanceSystem(ProgressionManagerPrefab, gameObject);
        CombatManager = PrefabSystem.InstanceSystem(CombatManagerPrefab, gameObject);
        GauntletManager = PrefabSystem.InstanceSystem(GauntletManagerPrefab, gameObject);
        DontDestroyOnLoad(gameObject);
        ActorManager = PrefabSystem.InstanceSystem(ActorManagerPrefab, gameObject);
        LootManager = PrefabSystem.InstanceSystem(LootManagerPrefab, gameObject);
        Storyline = gameObject.AddComponent<Storyline>();
        Tutorial = (TutorialPrefab != null) ? PrefabSystem.InstanceSystem(TutorialPrefab, gameObject) : null;
        EffectManager = (EffectManagerPrefab != null) ? PrefabSystem.InstanceSystem(EffectManagerPrefab, gameObject) : null;
        InventoryManager = (InventoryManagerPrefab != null) ? PrefabSystem.InstanceSystem(InventoryManagerPrefab, gameObject) : null;
        foreach (HallOfFame hall in HallsOfFame)
        {
            hall.Load();
        }
        SaveGame.CleanupTempFiles();
    }

    /// <summary>
    /// Starts a new game of the mode and difficulty: fresh stats, a new player made from the player
    /// prefab, then the mode's first map.
    /// </summary>
    public void NewGame(GameSettings.Mode mode, GameSettings.Difficulty difficulty = GameSettings.Difficulty.Normal)
    {
        Settings.SetGameMode(mode);
        Settings.SetDifficulty(difficulty);
        GameStats.Clear();
        Player player = (Player)Actor.Create(new ActorSpec(PlayerPrefab), null);
        player.transform.SetParent(transform, false);
        player.OnReady(false);
        Player.SetPlayer(Player.Index.One, player);
        m_playing = true;
        Debug.Log("New " + mode + " game, " + difficulty);

        if (mode == GameSettings.Mode.Gauntlet)
        {
            GauntletManager.NewGauntlet();
        }
        else
        {
            newStory();
        }
    }

    public Level GetLevelById(MapBase.MapId mapId)
    {
        return LevelChains.GetLevel(mapId);
    }

    /// <summary>
    /// Leaves the current map for the one of the level the location names: the level's scene is
    /// loaded, its map generated with the scene's generator (from its saved seed when the save holds
    /// it), then peopled with the actors saved on it or, on a new map, with monsters, and the
    /// player put at its start, or where the player last stood when the location asks. The new map
    /// starts with input on, whatever a trip there left off, and its level's music (a track that
    /// already plays goes on); with fadeSeconds the screen the trip faded out fades back in and the
    /// build camera the trip switched on is let go.
    /// A new dungeon map gets its gateways. The map left is saved first, so a way back finds it as
    /// it was; a gateway taken as entranceActor back up a chain arrives on the way on there. The
    /// player's party goes along, off the map left before it is saved, and stands beside the player.
    /// </summary>
    public void GotoMap(StartLocation location, Actor entranceActor = null, float fadeSeconds = 0f)
    {
        Level level = GetLevelById(location.MapId);
        if (level == null)
        {
            Debug.LogError("No level for map " + location.MapId);
            return;
        }

        Gateway entranceGateway = (entranceActor != null) ? entranceActor.Usable as Gateway : null;
        bool arriveOnWayOn = entranceGateway != null && entranceGateway.Leads == Gateway.Way.Back;

        // The player lives with the game between maps.
        Player player = Player.GetPlayer(Player.Index.One);
        if (player != null)
        {
            if (player.Map != null)
            {
                player.FollowersChangeMap(null);
                Save();
            }
            player.ChangeMap(null, MapCoord.Invalid);
            player.transform.SetParent(transform, false);
        }
        MapCoord arriveAt = MapCoord.Invalid;

        SceneManager.LoadScene(level.Scene);
        Map map = FindObjectOfType<Map>();
        MapGenerator generator = (map != null) ? map.GetComponent<MapGenerator>() : null;
        if (generator == null)
        {
            Debug.LogError("Scene " + level.Scene + " has no map generator");
            return;
        }

        LevelSpec levelSpec = level.LevelChain.GetLevelInChainPrototype(level.LevelChainIndex);
        bool firstVisit = !level.HasVisited;
        bool loaded = false;
        map.Initialize(level, levelSpec, Random.Next());
        // A map saved before is made again from its saved seed. A save marks every level, so only
        // a visited level's map was saved.
        if (!firstVisit && m_saveGame != null && m_saveGame.Markers.GetMapDataMarker(level.MapId).IsValid() && m_saveGame.LoadMap(map))
        {
            MapCoord savedPlayerCoord = map.SavedPlayerCoord;
            map.Initialize(level, levelSpec, map.Seed);
            loaded = true;
            if (location.ArriveAtLastPlayerCoord)
            {
                arriveAt = savedPlayerCoord;
            }
        }
        level.SelectOptions(new System.Random(map.Seed), levelSpec);
        bool generated = generator.Generate(map, map.Rand, player);
        level.OnGenerateComplete(generated);
        if (!generated)
        {
            return;
        }
        if (loaded)
        {
            map.PlaceLoadedActors();
            level.GetPopulatedEnemies(map.GeneratorPopulatedEnemyPrefabs);
        }
        else if (player != null)
        {
            if (level.IsDungeon)
            {
                map.PlaceGateways();
            }
            map.PopulateEnemies(EnemySelector, player);
        }
        level.SetVisited();
        m_currentMapId = level.MapId;
        if (arriveAt == MapCoord.Invalid)
        {
            arriveAt = arriveOnWayOn ? map.GetGatewayCoord(Gateway.Way.On) : map.GeneratorStartCoord;
        }
        // The town is looked at, not walked in: the player stands on none of its cells.
        if (level.IsTown)
        {
            arriveAt = MapCoord.Invalid;
        }
        if (player != null)
        {
            player.ChangeMap(map, arriveAt);
        }
        Debug.Log(level.IsTown ? "Entered " + level.GetDisplayName() : string.Format("Entered {0}, {1}: {2}x{3} map, player at {4}",
            level.GetDisplayName(), level.GetDisplayFloorText(), map.Width, map.Height, arriveAt));
        if (player != null)
        {
            player.FollowersChangeMap(map);
        }
        InputManager.Instance.EnableAll();
        AudioClip music = level.MusicPrefab;
        if (music != null && AudioManager.Instance != null)
        {
            MusicManager.Instance.Play(MusicManager.MusicPosition.Start, music);
        }
        if (fadeSeconds > 0f)
        {
            CameraManager cameras = CameraManager.Instance;
            cameras.BuildCamera.ReleaseRef();
            foreach (Camera camera in new Camera[] { cameras.UICamera, cameras.BuildCamera })
            {
                cameras.FadeTo(camera, Color.black, Color.clear, fadeSeconds, cameras.DefaultEaseFade, null, null);
            }
        }

        GameModeManager gameModeManager = GameModeManager.Instance;
        if (gameModeManager != null)
        {
            if (firstVisit)
            {
                gameModeManager.OnBeginFirstPlay(map, player);
            }
            gameModeManager.OnBeginPlay(map, player);
            gameModeManager.OnMapReady(map, player);
        }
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
    /// Layout: settings, stats, the gauntlet's counters, the actor id counter, level chains, the
    /// monster kinds' history, the story's states, the tutorial tips done, the map the player is on, the turn count, whether a player is in play, the player. On read the player replaces
    /// the one in play.
    /// </summary>
    public bool Transfer(GameArchive archive)
    {
        if (!Settings.Transfer(archive))
        {
            return false;
        }
        GameStats.Transfer(archive);
        if (!GauntletManager.Transfer(archive) || !ActorManager.Transfer(archive) || !LevelChains.Transfer(archive) || !EnemySelector.Transfer(archive) || !Storyline.Transfer(archive) ||
            (Tutorial != null && !Tutorial.Transfer(archive)))
        {
            return false;
        }
        archive.TransferMapId(ref m_currentMapId);
        int turn = ActionManager.CurrentTurn;
        archive.TransferInt(ref turn);
        ActionManager.SetCurrentTurn(turn);

        Player player = Player.GetPlayer(Player.Index.One);
        bool hasPlayer = player != null;
        archive.TransferBool(ref hasPlayer);
        if (archive.IsRead() && player != null)
        {
            player.Destroy();
            player = null;
        }
        if (!hasPlayer)
        {
            return true;
        }
        if (!archive.TransferPlayer(ref player, true))
        {
            return false;
        }
        if (archive.IsRead())
        {
            player.transform.SetParent(transform, false);
            Player.SetPlayer(Player.Index.One, player);
        }
        return true;
    }

    /// <summary>
    /// Loads the game saved in the slot and enters the map the player was on.
    /// </summary>
    public bool Load(int slot)
    {
        SaveGame saveGame = new SaveGame(slot, Path.Combine(SaveGame.GetSaveGameFolder(), SaveGame.GetSaveGameFilename(slot)), null, false);
        if (!saveGame.LoadSummary() || !saveGame.Transfer(Archive.Mode.Read, this))
        {
            Debug.LogError("Unable to load the game in slot " + slot);
            return false;
        }
        m_saveGame = saveGame;
        m_saveSlot = slot;
        m_playing = true;
        Debug.Log("Loaded " + saveGame.Filename);
        StartLocation location = StartLocation.Create(m_currentMapId);
        location.ArriveAtLastPlayerCoord = true;
        GotoMap(location);
        return true;
    }

    /// <summary>
    /// A game in play is saved when the app quits.
    /// </summary>
    void OnApplicationQuit()
    {
        if (IsPlaying)
        {
            Save();
        }
    }

    /// <summary>
    /// The scene of the title, which holds nothing of a game.
    /// </summary>
    public string TitleScene;

    /// <summary>
    /// Ends the game in play and goes back to the title. With save it is first saved to its slot,
    /// since the app's quit saves no game once at the title. Its player is destroyed, its slot
    /// let go, so the next game saves to one of its own, and the title scene replaces the map's
    /// with its mode's systems. The second flag is not used: its one caller passes false and
    /// nothing shows what it is for.
    /// </summary>
    public void QuitToTitle(bool save, bool unused)
    {
        if (save && IsPlaying)
        {
            Save();
        }
        Player player = Player.GetPlayer(Player.Index.One);
        if (player != null)
        {
            player.Destroy();
        }
        m_playing = false;
        m_saveGame = null;
        m_saveSlot = -1;
        SceneManager.LoadScene(TitleScene);
        Debug.Log("Quit to the title");
    }

    /// <summary>
    /// Saves to this game's slot (the lowest free one the first time) through a temporary file,
    /// which replaces the old file only once it is complete. Maps not in play are copied from the
    /// previous save. A perma-death game whose player is dead is saved marked perma-dead.
    /// </summary>
    public bool Save()
    {
        SaveGame saveGame = new SaveGame(m_saveSlot, null, m_saveGame, true);
        MapBase map = MapBase.Instance;
        if (map != null)
        {
            saveGame.Markers.SetCurrentLevelDetails(map.Level);
        }
        Player player = Player.GetPlayer(Player.Index.One);
        saveGame.Markers.SetPermaDead(Settings.IsPermaDeath && player != null && !player.IsAlive());
        if (player != null)
        {
            saveGame.Markers.SetPlayerName(player.TranslateDisplayName());
        }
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
