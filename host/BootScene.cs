// Stands in for the engine's boot scene and the prefab assets it reaches: builds them in code, as GameObjects with components and field values.
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class BootScene
{
    /// <summary>
    /// Each name is both stored on the Game and registered with SceneManager below, so the scene
    /// Game asks for by name is the one these builders fill; changing a constant keeps both sides
    /// in step.
    /// </summary>
    const string kTitleScene = "Title";
    const string kGameOverScene = "GameOver";

    /// <summary>
    /// Builds the prefabs under an inactive holder, so they stay assets until the game instantiates
    /// them, then the boot objects, whose Awake runs once their fields are set.
    /// </summary>
    public static void Build()
    {
        // A root holder: deactivating it keeps every prefab beneath it from waking, even children
        // that are themselves active, since a child runs only when all its ancestors are active.
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        // Kept across scene loads, so the prefabs outlive the boot scene while the managers still
        // refer to them.
        Object.DontDestroyOnLoad(prefabs);

        // Created as an inactive root, so its Awake waits until it is switched on, after every
        // prefab field below is set.
        AppServices appServices = NewObject<AppServices>("AppServices", null);
        appServices.CrashReporterPrefab = NewObject<CrashReporter>("CrashReporter", prefabs);
        // The component sits on the crash reporter prefab's own GameObject, so copying the prefab
        // copies it too, and the copy's field points at the copy's component.
        appServices.CrashReporterPrefab.HockeyApp = appServices.CrashReporterPrefab.gameObject.AddComponent<HockeyApp>();
        // The feedback reminder shows on the first floor of every second dungeon chain entered.
        appServices.FeedbackReminderEnabled = true;
        appServices.FeedbackReminderEveryDungeonCount = 2;
        AchievementSet achievements = NewObject<AchievementSet>("Achievements", prefabs);
        // Only two achievements go in here; the three triggered by play are appended by
        // addPlayAchievements at the end, once the gauntlet, town and property definitions they
        // point at exist.
        achievements.Set = new List<Achievement> { NewAchievement(Achievement.Id.Pet, prefabs), NewAchievement(Achievement.Id.DieHealthPotion, prefabs) };
        AchievementStatSet stats = NewObject<AchievementStatSet>("AchievementStats", prefabs);
        stats.Set = new List<AchievementStat>();
        foreach (AchievementStat.Id id in new[] { AchievementStat.Id.Version, AchievementStat.Id.MimicDiscoveredCount, AchievementStat.Id.GreedlingKilledCount, AchievementStat.Id.HallucinationKilledCount })
        {
            AchievementStat stat = NewObject<AchievementStat>(id.ToString(), prefabs);
            stat.StatId = id;
            stats.Set.Add(stat);
        }
        appServices.AchievementManagerPrefab = NewObject<AchievementManager>("AchievementManager", prefabs);
        appServices.SteamAchievementManagerPrefab = NewObject<SteamAchievementManager>("SteamAchievementManager", prefabs);
        // Both managers are given the same set and stat set objects, not copies, so anything added
        // to them later, as addPlayAchievements does, reaches both.
        foreach (AchievementManager manager in new[] { appServices.AchievementManagerPrefab, appServices.SteamAchievementManagerPrefab })
        {
            manager.AllAchievementPrefabs = achievements;
            manager.AllAchievementStatPrefabs = stats;
        }
        // Switched on only now, after every prefab field is filled, so its Awake sees them all.
        appServices.gameObject.SetActive(true);

        // Inactive until near the end of this block, so the camera rig built below is on it before
        // it wakes.
        Director director = NewObject<Director>("Director", null);
        director.PickerManagerPrefab = NewObject<PickerManager>("PickerManager", prefabs);
        director.EventSchedulerPrefab = NewObject<EventScheduler>("EventScheduler", prefabs);
        director.LocalizationManagerPrefab = NewObject<LocalizationManager>("LocalizationManager", prefabs);
        // Each text is its own LocalizedText object under the holder; the two timer formats differ
        // only by the hours part.
        director.LocalizationManagerPrefab.TimerFormatMS = NewText("TimerFormatMS", prefabs, "{Minutes}:{Seconds}");
        director.LocalizationManagerPrefab.TimerFormatHMS = NewText("TimerFormatHMS", prefabs, "{Hours}:{Minutes}:{Seconds}");
        director.LocalizationManagerPrefab.Close = NewText("Close", prefabs, "Close");
        director.LocalizationManagerPrefab.Complete = NewText("Complete", prefabs, "Complete");
        director.LocalizationManagerPrefab.Ready = NewText("Ready", prefabs, "Ready");
        director.UISoundManagerPrefab = NewObject<UISoundManager>("UISoundManager", prefabs);
        director.UISoundManagerPrefab.UISoundPrefab = NewObject<UISound>("UISound", prefabs);
        director.InputManagerPrefab = NewObject<InputManager>("InputManager", prefabs);
        // KeyMap must already be a list on a fresh InputManager, since these lines only append;
        // each binding maps one key to one command.
        director.InputManagerPrefab.KeyMap.Add(new InputManager.KeyBinding { Key = KeyCode.Escape, CommandId = Command.Id.Close });
        director.InputManagerPrefab.KeyMap.Add(new InputManager.KeyBinding { Key = KeyCode.M, CommandId = Command.Id.Map });
        director.InputManagerPrefab.KeyMap.Add(new InputManager.KeyBinding { Key = KeyCode.I, CommandId = Command.Id.Inventory });
        director.InputManagerPrefab.KeyMap.Add(new InputManager.KeyBinding { Key = KeyCode.B, CommandId = Command.Id.Spellbook });
        CameraController cameraController = NewObject<CameraController>("CameraController", prefabs);
        // With zoom running from 3 to 10 in steps of 1 per wheel increment, a full sweep takes
        // seven increments, each eased over a quarter second.
        cameraController.ZoomMin = 3f;
        cameraController.ZoomMax = 10f;
        cameraController.ZoomIncrementMousewheel = 1f;
        cameraController.ZoomEaseSpeedInSeconds = 0.25f;
        director.InputManagerPrefab.CameraControllerPrefab = cameraController;

        director.FontManagerPrefab = NewObject<FontManager>("FontManager", prefabs);
        director.FontManagerPrefab.FontLargePrefab = NewFont("FontLarge", prefabs);
        director.FontManagerPrefab.FontDebugPrefab = NewFont("FontDebug", prefabs);
        director.BugUIPrefab = NewBugUI(prefabs);
        director.CinematicManagerPrefab = NewObject<CinematicManager>("CinematicManager", prefabs);
        // The continue text is a child of the cinematic manager prefab and starts off, so each
        // copy starts with it hidden; the input blocker stays active under it.
        director.CinematicManagerPrefab.TextContinue = NewObject<SpriteTextEx>("TextContinue", director.CinematicManagerPrefab.transform);
        director.CinematicManagerPrefab.TextContinue.gameObject.SetActive(false);
        director.CinematicManagerPrefab.InputBlocker = NewObject<UIButtonEx>("InputBlocker", director.CinematicManagerPrefab.transform);
        director.GameOverUIPrefab = NewGameOverUI(prefabs);
        director.TooltipManagerPrefab = NewObject<TooltipManager>("TooltipManager", prefabs);
        director.TooltipManagerPrefab.PropIconCompareHigherPrefab = PropertyData.Icon("Higher", prefabs);
        director.TooltipManagerPrefab.PropIconCompareEqualPrefab = PropertyData.Icon("Equal", prefabs);
        director.TooltipManagerPrefab.PropIconCompareLowerPrefab = PropertyData.Icon("Lower", prefabs);
        director.TooltipManagerPrefab.NewEnchantmentTagPrefab = PropertyData.Icon("New", prefabs);
        // Put on the UI layer so the UI camera, whose mask holds only that layer, draws it; the
        // comparison icons above live under the holder, not under the manager.
        director.TooltipManagerPrefab.gameObject.SwitchToLayer(Render.Layer.UI, true);
        director.MessageBoxPrefab = NewObject<MessageBox>("MessageBox", prefabs);
        director.MessageBoxPrefab.Text = NewObject<SpriteTextEx>("Text", director.MessageBoxPrefab.transform);
        director.MessageBoxPrefab.Text.maxWidth = 20f;
        // Yes and No sit on one row at y -1.5, 2.5 apart and mirrored about x 0; both call a
        // method of the message box by name.
        director.MessageBoxPrefab.ButtonYes = NewButton("ButtonYes", director.MessageBoxPrefab, "OnYes", "OK", -1.25f, -1.5f);
        director.MessageBoxPrefab.ButtonNo = NewButton("ButtonNo", director.MessageBoxPrefab, "OnNo", "No", 1.25f, -1.5f);
        director.MessageBoxPrefab.gameObject.SwitchToLayer(Render.Layer.UI, true);

        // Built outside NewObject, so it is active and wakes at once; it is kept across loads like
        // the prefab holder.
        Object.DontDestroyOnLoad(new GameObject("EZUIManager").AddComponent<EZUIManager>());
        director.CameraManager = new GameObject("Cameras").AddComponent<CameraManager>();
        // Keeping the rig's root across loads keeps every camera parented to it below.
        Object.DontDestroyOnLoad(director.CameraManager);
        director.CameraManager.MainCamera = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener)).GetComponent<Camera>();
        // Tagged MainCamera so Camera.main returns it; it also carries the only AudioListener made
        // here.
        director.CameraManager.MainCamera.tag = "MainCamera";
        // 1 << layer builds a mask holding just that layer's bit, so this camera draws the Default
        // layer and nothing else.
        director.CameraManager.MainCamera.cullingMask = 1 << (int)Render.Layer.Default;
        director.CameraManager.UICamera = new GameObject("UI Camera", typeof(Camera)).GetComponent<Camera>();
        director.CameraManager.UICamera.cullingMask = 1 << (int)Render.Layer.UI;
        director.CameraManager.CinematicCamera = NewCamera("Cinematic Camera", director.CameraManager, Render.Layer.Cinematic);
        director.CameraManager.BuildCamera = NewCamera("Build Camera", director.CameraManager, Render.Layer.Build);
        director.CameraManager.PortraitCamera = NewCamera("Portrait Camera", director.CameraManager, Render.Layer.Portrait);
        // Parented with worldPositionStays false, so each camera keeps its local transform under
        // the rig.
        director.CameraManager.MainCamera.transform.SetParent(director.CameraManager.transform, false);
        director.CameraManager.UICamera.transform.SetParent(director.CameraManager.transform, false);
        // The tutorial's tips over the UI are placed by the UI post camera, which sees what the UI
        // camera sees; the paper-doll camera is on only while the character panel shows.
        director.CameraManager.UIPostCamera = Object.Instantiate(director.CameraManager.UICamera, director.CameraManager.transform);
        director.CameraManager.PaperDollCamera = new GameObject("Paper Doll Camera", typeof(Camera)).GetComponent<Camera>();
        director.CameraManager.PaperDollCamera.cullingMask = 1 << (int)Render.Layer.PaperDoll;
        director.CameraManager.PaperDollCamera.enabled = false;
        director.CameraManager.PaperDollCamera.transform.SetParent(director.CameraManager.transform, false);
        // Woken once its prefabs and camera rig are all in place.
        director.gameObject.SetActive(true);

        AudioManager audioManager = NewObject<AudioManager>("AudioManager", null);
        audioManager.MusicManagerPrefab = NewObject<MusicManager>("MusicManager", prefabs);
        audioManager.MusicManagerPrefab.TransitionTimeInSeconds = 1f;
        audioManager.gameObject.SetActive(true);

        // The Game stays off while its prefabs, data builders and halls of fame are attached, and
        // wakes at the second-to-last step.
        Game game = NewObject<Game>("Game", null);
        // The one damage type: it is registered with the combat manager, used as the sample for
        // damage-type params in the property definitions, and passed to the gauntlet and follower
        // builders.
        DamageType melee = NewObject<DamageType>("Melee", prefabs);
        melee.PrefabId = "damage-melee";
        game.CombatManagerPrefab = NewObject<CombatManager>("CombatManager", prefabs);
        game.CombatManagerPrefab.AllDamageTypePrefabs.Add(melee);
        game.ProgressionManagerPrefab = NewObject<ProgressionManager>("ProgressionManager", prefabs);
        game.PropertyManagerPrefab = NewObject<PropertyManager>("PropertyManager", prefabs);
        game.ActorManagerPrefab = NewObject<ActorManager>("ActorManager", prefabs);
        game.LootManagerPrefab = NewObject<LootManager>("LootManager", prefabs);
        game.InventoryManagerPrefab = NewObject<InventoryManager>("InventoryManager", prefabs);
        game.InventoryManagerPrefab.EffectnventoryPrototype = NewObject<InventoryPrototype>("InventoryEffect", prefabs);
        game.InventoryManagerPrefab.EffectnventoryPrototype.PrefabId = "inventory-effect";
        game.PropertyDefinitionManagerPrefab = NewObject<PropertyDefinitionManager>("PropertyDefinitionManager", prefabs);
        game.PropertyDefinitionManagerPrefab.PropertyDefinitions = PropertyData.Build(game.PropertyDefinitionManagerPrefab.gameObject, melee);
        melee.AttributePropertyDef = PropertyData.find(game.PropertyDefinitionManagerPrefab.PropertyDefinitions, Property.AttributePower);
        // The gauntlet data must be built before addPlayAchievements, which reads the first enemy
        // of its first location theme; the town data likewise supplies TownData.Enchanted.
        GauntletData.Build(game, prefabs, NewObject<CellSetColors>("CaveColors", prefabs), melee);
        TownData.Build(game, prefabs);
        FollowerData.Build(game, prefabs, melee);
        foreach (AssemblyCSharp.GameSettings.Difficulty difficulty in new[] { AssemblyCSharp.GameSettings.Difficulty.Normal, AssemblyCSharp.GameSettings.Difficulty.Hard })
        {
            // The halls are children of the Game itself, not of the holder; DataFolder takes the
            // difficulty's name, Normal or Hard.
            HallOfFame hall = NewObject<HallOfFame>("HallOfFame" + difficulty, game.transform);
            hall.Difficulty = difficulty;
            hall.DataFolder = difficulty.ToString();
            game.HallsOfFame.Add(hall);
        }
        game.TitleScene = kTitleScene;
        game.GameOverScene = kGameOverScene;
        // Pairs each scene name with the builder that fills it.
        SceneManager.Register(kTitleScene, buildTitleScene);
        SceneManager.Register(kGameOverScene, buildGameOverScene);
        game.gameObject.SetActive(true);
        // Runs after the Game is on because the rank achievement reads
        // PropertyDefinitionManager.Instance, which must exist by then.
        addPlayAchievements(achievements, game, prefabs);
    }

    /// <summary>
    /// The title shows nothing of a game: its scene is empty.
    /// </summary>
    static void buildTitleScene()
    {
    }

    /// <summary>
    /// The game-over scene: its cinematic, one blank slide with one line, opens the game-over
    /// screen at its end; its track plays meanwhile.
    /// </summary>
    static void buildGameOverScene()
    {
        CinematicPlayer player = NewObject<CinematicPlayer>("GameOver", null);
        // An inactive child holder keeps the cinematic prefab from waking when the player is
        // switched on.
        GameObject prototypes = new GameObject("ScenePrefabs");
        prototypes.transform.SetParent(player.transform, false);
        prototypes.SetActive(false);
        player.CinematicPrefab = NewCinematic("GameOverCinematic", prototypes.transform, "Your tale ends here.");
        player.CinematicPrefab.ShowGameOverAtEnd = true;
        // The music is a sixty-second clip carrying only a name and a length.
        player.MusicPrefab = new AudioClip { name = "Game Over Music", length = 60f };
        player.gameObject.SetActive(true);
    }

    /// <summary>
    /// A cinematic of one blank slide whose lines are typed in one at a time.
    /// </summary>
    internal static Cinematic NewCinematic(string name, Transform parent, params string[] lines)
    {
        Cinematic cinematic = NewObject<Cinematic>(name, parent);
        cinematic.TextNarrative = NewObject<SpriteTextEx>("Narrative", cinematic.transform);
        Slide slide = NewObject<Slide>("Slide", cinematic.transform);
        slide.Image = slide.gameObject.AddComponent<PackedSpriteEx>();
        slide.DialogPrototype = slide.gameObject.AddComponent<DialogPrototype>();
        slide.DialogPrototype.Lines = new List<LocalizedText>();
        // With no lines the slide still gets an empty list; each line's object is named from the
        // cinematic, e.g. "GameOverCinematicLine1" for the first line of the game-over cinematic.
        for (int i = 0; i < lines.Length; i++)
        {
            slide.DialogPrototype.Lines.Add(NewText(name + "Line" + (i + 1), slide.transform, lines[i]));
        }
        cinematic.Slides = new List<Slide> { slide };
        return cinematic;
    }

    /// <summary>
    /// The achievements the game's events unlock in play: killing the crypt's first monster,
    /// picking up an item of the enchantment shrine's quality, and reaching rank 2 (the property
    /// definition of the game's own manager, whose changes the achievements hear).
    /// </summary>
    static void addPlayAchievements(AchievementSet achievements, Game game, Transform prefabs)
    {
        Achievement kill = NewAchievement(Achievement.Id.KillSkeleton, prefabs);
        kill.AchievementTrigger = Achievement.Trigger.Kill;
        // The first enemy prefab of the first location theme; GauntletData.Build must have given
        // that theme at least one enemy or the index throws.
        kill.TriggerParamActorPrefab = game.GauntletManagerPrefab.FirstLocationThemePrefab.EnemyPrefabs[0];
        Achievement pickup = NewAchievement(Achievement.Id.PickupEnchanted, prefabs);
        pickup.AchievementTrigger = Achievement.Trigger.PickupQuality;
        pickup.TriggerParamQualityPrefab = TownData.Enchanted;
        Achievement rank = NewAchievement(Achievement.Id.ReachRank2, prefabs);
        rank.AchievementTrigger = Achievement.Trigger.IntPropertyAtLeast;
        rank.TriggerParamPropertyDef = PropertyDefinitionManager.Instance.GetDefinition(AssemblyCSharp.Property.RankBase);
        // RankBase starts at 1 with limits 1 to 50, so this triggers on the first rank gained.
        rank.TriggerParamPropertyInt = 2;
        // Appended after the two code-unlocked achievements, giving five in the shared set.
        achievements.Set.AddRange(new[] { kill, pickup, rank });
    }

    /// <summary>
    /// A GameObject holding one T: under parent when given, else a root left inactive for the
    /// caller to fill and activate.
    /// </summary>
    static T NewObject<T>(string name, Transform parent) where T : Component
    {
        GameObject gameObject = new GameObject(name);
        // A child takes the parent's active state, so under the inactive holder it stays dormant
        // without being switched off itself.
        if (parent != null)
        {
            gameObject.transform.SetParent(parent, false);
        }
        else
        {
            // A root starts inactive so AddComponent below does not wake the component before the
            // caller has set its fields.
            gameObject.SetActive(false);
        }
        return gameObject.AddComponent<T>();
    }

    /// <summary>
    /// The feedback form, hidden until shown; its submit button calls OnSubmit.
    /// </summary>
    static BugUI NewBugUI(Transform prefabs)
    {
        BugUI bugUI = NewObject<BugUI>("BugUI", prefabs);
        // Switched off on its own object too, so every copy starts hidden even once placed under
        // an active parent.
        bugUI.gameObject.SetActive(false);
        // The description box, 10 by 2, spans the top; name and email, 4 by 1 each, sit side by
        // side below it at x -2.5 and 2.5.
        bugUI.EditDescription = NewField("EditDescription", bugUI, 0f, 1.5f, 10f, 2f);
        bugUI.EditName = NewField("EditName", bugUI, -2.5f, -1f, 4f, 1f);
        bugUI.EditEmail = NewField("EditEmail", bugUI, 2.5f, -1f, 4f, 1f);
        bugUI.ButtonSubmit = NewButton("ButtonSubmit", bugUI, "OnSubmit", "Send", 0f, -2.5f);
        // These texts sit under the holder rather than under the form, so copies of the form keep
        // pointing at the same text objects.
        bugUI.EnterText = NewText("EnterText", prefabs, "Describe what happened.");
        bugUI.ReportCreationOk = NewText("ReportCreationOk", prefabs, "Thank you, your report was filed.");
        bugUI.ReportCreationError = NewText("ReportCreationError", prefabs, "Your report could not be filed.");
        bugUI.ButtonTextSendFeedback = NewText("ButtonTextSendFeedback", prefabs, "Send feedback");
        bugUI.FeedbackReminders = NewObject<AutoLocalizedTextSet>("FeedbackReminders", prefabs);
        bugUI.FeedbackReminders.Set = new List<LocalizedText> { NewText("FeedbackReminder", prefabs, "Found a bug or have an idea? Tell us.") };
        bugUI.gameObject.SwitchToLayer(Render.Layer.UI, true);
        return bugUI;
    }

    /// <summary>
    /// A text field of the form, width by height at x, y in it.
    /// </summary>
    static UITextFieldEx NewField(string name, BugUI bugUI, float x, float y, float width, float height)
    {
        // PanelData.part places the field at x, y under the form; the size is set afterwards.
        UITextFieldEx field = PanelData.part<UITextFieldEx>(name, bugUI.transform, x, y);
        field.width = width;
        field.height = height;
        return field;
    }

    /// <summary>
    /// A camera that is off until something takes a reference to it (CameraExtensions.AddRef).
    /// </summary>
    static Camera NewCamera(string name, CameraManager cameras, Render.Layer layer)
    {
        Camera camera = new GameObject(name, typeof(Camera)).GetComponent<Camera>();
        camera.cullingMask = 1 << (int)layer;
        camera.enabled = false;
        camera.transform.SetParent(cameras.transform, false);
        return camera;
    }

    /// <summary>
    /// The game-over screen, hidden until opened, with a label for each part of the eulogy.
    /// </summary>
    static GameOverUI NewGameOverUI(Transform prefabs)
    {
        GameOverUI gameOver = NewObject<GameOverUI>("GameOverUI", prefabs);
        // Switched off on its own object so each copy starts hidden; the four labels stay active
        // under it.
        gameOver.gameObject.SetActive(false);
        gameOver.TextPlayerName = NewObject<SpriteTextEx>("TextPlayerName", gameOver.transform);
        gameOver.TextRank = NewObject<SpriteTextEx>("TextRank", gameOver.transform);
        gameOver.TextKillerName = NewObject<SpriteTextEx>("TextKillerName", gameOver.transform);
        gameOver.TextLocation = NewObject<SpriteTextEx>("TextLocation", gameOver.transform);
        return gameOver;
    }

    /// <summary>
    /// A button two by one at x, y under the script's object that calls the script's method by name
    /// when clicked.
    /// </summary>
    static UIButtonEx NewButton(string name, MonoBehaviour script, string method, string text, float x, float y)
    {
        // Every button made here is 2 wide and 1 high; PanelData.button wires the click to the
        // named method on script.
        UIButtonEx button = PanelData.button(name, script.transform, x, y, script, method, 2f, 1f);
        button.Text = text;
        return button;
    }

    /// <summary>
    /// An achievement unlocked by the game's code, by its id.
    /// </summary>
    static Achievement NewAchievement(Achievement.Id id, Transform prefabs)
    {
        Achievement achievement = NewObject<Achievement>(id.ToString(), prefabs);
        // The object takes the id's name and the component holds the id itself.
        achievement.AchivementId = id;
        return achievement;
    }

    /// <summary>
    /// A font prefab whose TextAsset carries only the font's name.
    /// </summary>
    static GameFont NewFont(string name, Transform parent)
    {
        GameFont font = NewObject<GameFont>(name, parent);
        font.TextAsset = new TextAsset { name = name };
        return font;
    }

    /// <summary>
    /// A LocalizedText on its own GameObject under parent; PropertyData uses it too for its tooltip
    /// texts.
    /// </summary>
    public static LocalizedText NewText(string name, Transform parent, string text)
    {
        LocalizedText localizedText = NewObject<LocalizedText>(name, parent);
        localizedText.Text = text;
        return localizedText;
    }
}
