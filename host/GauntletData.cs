// Stands in for the gauntlet's prefab assets (player, location themes, level chains, level prototypes, the dungeon theme, cell set and gateways, minimap markers) and the dungeon scenes they load (cave, mine and lair, each with its HUD and dungeon UI), built in code.
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GauntletData
{
    const string kCaveScene = "Cave";
    const string kMineScene = "Mine";
    const string kLairScene = "Lair";

    /// <summary>
    /// The dungeon scenes' cell set, with the gateways placed on their maps.
    /// </summary>
    static CellSet s_cellSet;

    /// <summary>
    /// The player prefab and the gauntlet's chains under prefabs, the gauntlet manager prefab on
    /// the game, and the dungeon scenes registered for the chains' levels to load: the first
    /// chain's caves, the mines' rooms and the boss's lair.
    /// </summary>
    public static void Build(Game game, Transform prefabs, CellSetColors colors, DamageType melee)
    {
        game.PlayerPrefab = player(prefabs, game.PropertyDefinitionManagerPrefab.PropertyDefinitions, melee);
        game.PlayerPrefab.MinimapMarkerPrefab = minimapMarker("HeroMarker", -0.2f, prefabs);
        MinimapMarker monsterMarker = minimapMarker("MonsterMarker", -0.1f, prefabs);
        game.TutorialPrefab = NewPrefab<Tutorial>("Tutorial", prefabs);
        game.TutorialPrefab.MessageDungeonHeal = BootScene.NewText("MessageDungeonHeal", prefabs, "Low on health: drink a healing potion from your shortcuts.");

        Theme theme = dungeonTheme(prefabs);
        s_cellSet = cellSet(theme.transform);
        LocalizedText floorText = BootScene.NewText("FloorText", prefabs, "Floor {Value}");
        LevelPrototype cave = dungeon("Cave", kCaveScene, theme, floorText, colors, prefabs);
        Team monsters = NewPrefab<Team>("Monsters", prefabs);
        LocationTheme crypt = NewPrefab<LocationTheme>("Crypt", prefabs);
        crypt.EnemyPrefabs = new List<Actor> { enemy("Skeleton", monsters, melee, monsterMarker, prefabs), enemy("Ghoul", monsters, melee, monsterMarker, prefabs) };
        // The ghoul, of every new gauntlet's first-floor pack, has three quarters of a monster's health.
        crypt.EnemyPrefabs[1].GetComponent<Combat>().HealthMaxMultiplier = 0.75f;
        LocationTheme mines = NewPrefab<LocationTheme>("Mines", prefabs);
        mines.EnemyPrefabs = new List<Actor> { enemy("Spider", monsters, melee, monsterMarker, prefabs), enemy("Kobold", monsters, melee, monsterMarker, prefabs) };
        GauntletManager gauntlet = NewPrefab<GauntletManager>("GauntletManager", prefabs);
        gauntlet.FirstLocationThemePrefab = crypt;
        gauntlet.NumLocationsBetweenBosses = 1;
        gauntlet.LevelChainPrefabs = new List<LevelChain>
        {
            chain("Crypt Depths", crypt, cave, 3, prefabs),
            chain("Old Mines", mines, dungeon("Mine", kMineScene, theme, floorText, colors, prefabs), 3, prefabs),
        };
        gauntlet.BossLevelChainPrefabs = new List<LevelChain> { chain("Lair", crypt, dungeon("LairRoom", kLairScene, theme, floorText, colors, prefabs), 1, prefabs) };
        game.GauntletManagerPrefab = gauntlet;
        MonsterData.Build(gauntlet, game.PropertyDefinitionManagerPrefab.PropertyDefinitions, melee, monsterMarker, prefabs);
        LootData.Build(game, prefabs, melee);
        PanelData.Build(game, prefabs);

        SceneManager.Register(kCaveScene, buildCaveScene);
        SceneManager.Register(kMineScene, buildMineScene);
        SceneManager.Register(kLairScene, buildLairScene);
    }

    /// <summary>
    /// A dungeon level kind of 0.6 of its generator's largest size, dressed in the theme and
    /// peopled with six monsters.
    /// </summary>
    static LevelPrototype dungeon(string name, string scene, Theme theme, LocalizedText floorText, CellSetColors colors, Transform prefabs)
    {
        LevelPrototype prototype = NewPrefab<LevelPrototype>(name, prefabs);
        prototype.SceneName = scene;
        prototype.IsDungeon = true;
        prototype.ParamSizePercent = 0.6f;
        prototype.FloorText = floorText;
        prototype.CellSetColors = prototype.gameObject.AddComponent<CellSetColorsSet>();
        prototype.CellSetColors.Set = new List<CellSetColors> { colors };
        prototype.ThemePrefab = theme;
        prototype.EnemyCount = 6;
        return prototype;
    }

    /// <summary>
    /// The dungeon scenes' cell set, with its gateways, blank actors that are used: the way back up
    /// a chain (its entrance on the first level) and the way on (its exit on the last). It is part
    /// of the theme, where the component store finds the gateways to save and load them by.
    /// </summary>
    static CellSet cellSet(Transform theme)
    {
        CellSet cellSet = NewPrefab<CellSet>("DungeonCells", theme);
        cellSet.GatewaySet = new CellSet.Gateways
        {
            EntranceGatewayPrefab = gateway("Entrance gateway", Gateway.Way.Back, cellSet.transform),
            PrevGatewayPrefab = gateway("Previous floor gateway", Gateway.Way.Back, cellSet.transform),
            NextGatewayPrefab = gateway("Next floor gateway", Gateway.Way.On, cellSet.transform),
            ExitGatewayPrefab = gateway("Exit gateway", Gateway.Way.On, cellSet.transform),
        };
        return cellSet;
    }

    static Gateway gateway(string name, Gateway.Way way, Transform prefabs)
    {
        Gateway gateway = NewPrefab<Actor>(name, prefabs).gameObject.AddComponent<Gateway>();
        gateway.Leads = way;
        return gateway;
    }

    /// <summary>
    /// The dungeons' look: a blank waypoint, and one blank wall piece for every wall shape.
    /// </summary>
    static Theme dungeonTheme(Transform prefabs)
    {
        Theme theme = NewPrefab<Theme>("DungeonTheme", prefabs);
        theme.Waypoints.Add(NewPrefab<Actor>("Waypoint", prefabs));
        Wall wall = NewPrefab<Wall>("Wall", prefabs);
        List<WallCollection> pieces = new List<WallCollection> { new WallCollection { Wall = wall, WallCut = wall, WallFront = wall } };
        DirectionalWallSet walls = NewPrefab<DirectionalWallSet>("Walls", prefabs);
        walls.EastT = walls.EastWest = walls.NorthEast = walls.NorthSouth = walls.NorthT = walls.NorthWest = walls.SouthEast = walls.SouthT = walls.SouthWest = walls.WestT = walls.X = pieces;
        theme.WallSetPrefab = walls;
        return theme;
    }

    internal static T NewPrefab<T>(string name, Transform prefabs) where T : Component
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(prefabs, false);
        T component = gameObject.AddComponent<T>();
        ArchivePrefabComponent archivePrefab = component as ArchivePrefabComponent;
        if (archivePrefab != null)
        {
            archivePrefab.PrefabId = name;
        }
        return component;
    }

    /// <summary>
    /// The hero: of the Hero class, on the Heroes team, seeing six tiles around, and fighting with a melee strike; two
    /// attribute points and a spell point to spend.
    /// </summary>
    static Player player(Transform prefabs, AutoPropertySet definitions, DamageType melee)
    {
        Player player = NewPrefab<Player>("Player", prefabs);
        player.ActorClassPrefab = NewPrefab<ActorClass>("Hero", prefabs);
        player.TeamPrefab = NewPrefab<Team>("Heroes", prefabs);
        player.RevealRadiusInTiles = 6;
        SkillPrototype strike = NewPrefab<SkillPrototype>("Strike", prefabs);
        strike.Cost = new SkillCost();
        strike.PayloadPrefab = new List<SkillPrototype.Payload> { new SkillPrototype.Payload { DamageTypePrefab = melee } };
        strike.AnimationExecute = Anim.Id.Attack_01;
        strike.OnCastEffects = MonsterData.Sound("Strike", prefabs);
        player.gameObject.AddComponent<Combat>().SkillPrototypes.Add(strike);
        skeleton(player);
        player.InventoryPrototypes = new List<InventoryPrototype>
        {
            inventory(Inventory.Id.General1, 12, true, false, prefabs),
            inventory(Inventory.Id.Body, 1, true, true, prefabs),
            inventory(Inventory.Id.HandWeapon, 1, true, true, prefabs),
            inventory(Inventory.Id.Shortcut, 4, true, true, prefabs),
        };
        // One spell at a time is held ready in the shortcut bar.
        player.InventoryPrototypes[3].SingleEquipped = true;
        player.DeathDialog = NewPrefab<DialogPrototype>("DeathDialog", prefabs);
        player.DeathDialog.Lines.Add(BootScene.NewText("DeathLine", prefabs, "You have fallen."));
        player.InitialProperties = player.gameObject.AddComponent<PropertyCollectionPrototype>();
        player.InitialProperties.InitialValues = new List<PropertyInitialValue>
        {
            initialValue(definitions, Property.RankBase, 1),
            initialValue(definitions, Property.Health, 100),
            initialValue(definitions, Property.AttributePointsAvailable, 2),
            initialValue(definitions, Property.SpellPointsAvailable, 1),
        };
        return player;
    }

    /// <summary>
    /// A monster of the Monsters team that walks and bites in melee on its own turns.
    /// </summary>
    internal static Agent enemy(string name, Team team, DamageType melee, MinimapMarker marker, Transform prefabs)
    {
        Agent enemy = NewPrefab<Agent>(name, prefabs);
        enemy.MinimapMarkerPrefab = marker;
        enemy.ActorClassPrefab = NewPrefab<ActorClass>(name + "Class", prefabs);
        enemy.TeamPrefab = team;
        SkillPrototype bite = NewPrefab<SkillPrototype>(name + "Bite", prefabs);
        bite.Cost = new SkillCost();
        // A monster does not see an invisible foe to bite.
        bite.AllowTargetInvisible = false;
        // A hallucination of the monster bites too, and vanishes as it does.
        bite.HallucinationCanUse = true;
        bite.PayloadPrefab = new List<SkillPrototype.Payload> { new SkillPrototype.Payload { DamageTypePrefab = melee } };
        bite.AnimationExecute = Anim.Id.Attack_01;
        bite.OnCastEffects = MonsterData.Sound(name + "Bite", prefabs);
        enemy.gameObject.AddComponent<Combat>().SkillPrototypes.Add(bite);
        skeleton(enemy);
        enemy.gameObject.AddComponent<AI>();
        enemy.gameObject.AddComponent<Locomotor>();
        return enemy;
    }

    /// <summary>
    /// The actor is drawn by a skeleton on a child, which holds each animation the game plays (the
    /// idles a monster plays as it is put on a map, the attack the actors' skills play, …), half a
    /// second long, whose deed lands (Contact) halfway through.
    /// </summary>
    internal static void skeleton(Actor actor)
    {
        SkeletonDataAssetEx data = new SkeletonDataAssetEx { name = actor.name + "Skeleton" };
        foreach (Anim.Id id in System.Enum.GetValues(typeof(Anim.Id)))
        {
            if (id == Anim.Id.Invalid)
            {
                continue;
            }
            Spine.Animation animation = new Spine.Animation(id.ToString(), 0.5f);
            animation.Events.Add(new Spine.Event(0.25f, new Spine.EventData(Anim.Event.Contact.ToString())));
            data.SkeletonData.Animations.Add(animation);
        }
        GameObject body = new GameObject("Skeleton");
        body.transform.SetParent(actor.transform, false);
        body.AddComponent<SkeletonAnimationEx>().skeletonDataAsset = data;
    }

    /// <summary>
    /// The actor is drawn by a wardrobe of one part on a child, which its invisibility or ghost
    /// form hides.
    /// </summary>
    internal static void wardrobe(Actor actor)
    {
        Transform wardrobe = new GameObject("Wardrobe", typeof(Wardrobe)).transform;
        wardrobe.SetParent(actor.transform, false);
        new GameObject("Body").transform.SetParent(wardrobe, false);
    }

    static InventoryPrototype inventory(Inventory.Id id, int capacity, bool onPerson, bool isEquipment, Transform prefabs)
    {
        InventoryPrototype prototype = NewPrefab<InventoryPrototype>("Inventory" + id, prefabs);
        prototype.Id = id;
        prototype.Capacity = capacity;
        prototype.OnPerson = onPerson;
        prototype.IsEquipment = isEquipment;
        return prototype;
    }

    internal static PropertyInitialValue initialValue(AutoPropertySet definitions, Property property, float value)
    {
        PropertyInitialValue initial = new PropertyInitialValue();
        foreach (PropertyDefinition definition in definitions.Set)
        {
            if (definition.EnumString == property.ToString())
            {
                initial.Definition = definition;
                break;
            }
        }
        initial.IntValueMin = (int)value;
        initial.FloatValueMin = value;
        return initial;
    }

    static LevelChain chain(string name, LocationTheme theme, LevelPrototype prototype, int depth, Transform prefabs)
    {
        LevelChain chain = NewPrefab<LevelChain>(name, prefabs);
        chain.LocationThemePrefab = theme;
        chain.DisplayName = BootScene.NewText(name + " Name", prefabs, name);
        for (int i = 0; i < depth; i++)
        {
            LevelSpec spec = new GameObject("Level " + (i + 1)).AddComponent<LevelSpec>();
            spec.transform.SetParent(chain.transform, false);
            spec.LevelPrototype = prototype;
            spec.MusicBackground.Add(new AudioClip { name = name + " Music", length = 90f });
            chain.LevelSpecs.Add(spec);
        }
        return chain;
    }

    /// <summary>
    /// The cave scene: a dungeon scene whose map a cave generator makes.
    /// </summary>
    static void buildCaveScene()
    {
        CellularAutomataGenerator generator = dungeonScene().AddComponent<CellularAutomataGenerator>();
        generator.Parameters = new List<CellularAutomataGenerator.GenerationParams>
        {
            new CellularAutomataGenerator.GenerationParams(),
            new CellularAutomataGenerator.GenerationParams { R1Cutoff = 5, R2Cutoff = -1, NumGenerations = 3 },
        };
    }

    /// <summary>
    /// The mine scene: a dungeon scene of rooms joined by corridors.
    /// </summary>
    static void buildMineScene()
    {
        dungeonScene().AddComponent<RoomGridGenerator>();
    }

    /// <summary>
    /// The lair scene: a dungeon scene of one open room, 14 cells across within its border, so
    /// that its monsters stand beyond the player's sight from the middle.
    /// </summary>
    static void buildLairScene()
    {
        DebugDungeonGenerator generator = dungeonScene().AddComponent<DebugDungeonGenerator>();
        generator.Width = 16;
        generator.Height = 16;
    }

    /// <summary>
    /// A dungeon scene: a map on the dungeon cell set, for the scene to add its generator to, the
    /// map's game logic in dungeon mode, and its UI with the floating texts over actors.
    /// </summary>
    static GameObject dungeonScene()
    {
        Map map = new GameObject("Map").AddComponent<Map>();
        map.DefaultCellSet = s_cellSet;

        GameObject logic = new GameObject("GameLogic");
        logic.SetActive(false);
        GameObject prototypes = new GameObject("ScenePrefabs");
        prototypes.transform.SetParent(logic.transform, false);
        prototypes.SetActive(false);
        GameLogicManager gameLogic = logic.AddComponent<GameLogicManager>();
        gameLogic.WorldSoundManagerPrefab = NewPrefab<WorldSoundManager>("WorldSoundManager", prototypes.transform);
        gameLogic.WorldSoundManagerPrefab.WorldSoundPrefab = NewPrefab<WorldSound>("WorldSound", prototypes.transform);
        DungeonManager dungeon = NewPrefab<DungeonManager>("DungeonManager", prototypes.transform);
        dungeon.PickupManagerPrefab = NewPrefab<PickupManager>("PickupManager", prototypes.transform);
        // At this size a cell is 72 pixels across.
        dungeon.CameraZoom = 5f;
        dungeon.InputListenerPrefab = NewPrefab<DungeonInputListener>("DungeonInput", prototypes.transform);
        dungeon.GameModeUIPrefab = dungeonUI(prototypes.transform);
        gameLogic.GameModeManagerPrefab = dungeon;
        gameLogic.HudPrefab = NewPrefab<Hud>("Hud", prototypes.transform);
        gameLogic.HudPrefab.MinimapParent = child("MinimapAnchor", gameLogic.HudPrefab.transform);
        gameLogic.AwardManagerPrefab = NewPrefab<AwardManager>("AwardManager", prototypes.transform);
        AwardSettings enemiesKilled = NewPrefab<AwardSettings>("EnemiesKilled", prototypes.transform);
        enemiesKilled.AwardId = AwardManager.AwardId.EnemiesKilled;
        enemiesKilled.MapFlagPropertyDef = PropertyDefinitionManager.Instance.GetDefinition(Property.AwardEnemiesKilled);
        enemiesKilled.NoticeText = BootScene.NewText("EnemiesKilledNotice", prototypes.transform, "Every foe on this floor has fallen: {Experience} experience");
        enemiesKilled.LootTablePrefab = LootData.FloorAwardLoot;
        gameLogic.AwardManagerPrefab.Awards = new List<AwardSettings> { enemiesKilled };
        logic.SetActive(true);

        GameObject ui = new GameObject("GameLogicUI");
        ui.SetActive(false);
        FloatyManager floaties = NewPrefab<FloatyManager>("FloatyManager", prototypes.transform);
        floaties.FloatyTextPrefab = NewPrefab<FloatyText>("FloatyText", prototypes.transform);
        floaties.FloatyTextPrefab.SpriteText = NewPrefab<SpriteTextEx>("Text", floaties.FloatyTextPrefab.transform);
        floaties.TextImmune = BootScene.NewText("Immune", prototypes.transform, "Immune");
        floaties.TextResist = BootScene.NewText("Resist", prototypes.transform, "Resist");
        floaties.TextSilenced = BootScene.NewText("Silenced", prototypes.transform, "Silenced");
        floaties.TextHealed = BootScene.NewText("Healed", prototypes.transform, "Healed");
        floaties.TextEquipped = BootScene.NewText("Equipped", prototypes.transform, "Equipped");
        floaties.TextSkipTurn = BootScene.NewText("SkipTurn", prototypes.transform, "Skip turn");
        floaties.TextNoTargets = BootScene.NewText("NoTargets", prototypes.transform, "No targets");
        GameLogicUI gameLogicUI = ui.AddComponent<GameLogicUI>();
        gameLogicUI.FloatyManagerPrefab = floaties;
        PanelData.BuildUI(gameLogicUI, prototypes.transform);
        ui.SetActive(true);
        return map.gameObject;
    }

    /// <summary>
    /// A one-cell minimap sprite at its depth among the markers.
    /// </summary>
    static MinimapMarker minimapMarker(string name, float depth, Transform prefabs)
    {
        MinimapMarker marker = NewPrefab<MinimapMarker>(name, prefabs);
        marker.Sprite = marker.gameObject.AddComponent<PackedSpriteEx>();
        marker.Sprite.width = 1f;
        marker.Sprite.height = 1f;
        marker.Depth = depth;
        return marker;
    }

    /// <summary>
    /// The dungeon's UI: the minimap, the full map's scroll, 8 by 6, whose rolls 1 wide stand
    /// at x -1 and 1 closed and part by 4 more each way open, and the dialog panel.
    /// </summary>
    static DungeonUI dungeonUI(Transform prototypes)
    {
        DungeonUI ui = NewPrefab<DungeonUI>("DungeonUI", prototypes);
        ui.MinimapPrefab = NewPrefab<Minimap>("Minimap", prototypes);
        ui.MinimapPrefab.Markers = NewPrefab<MinimapMarkerCollection>("Markers", ui.MinimapPrefab.transform);
        FullMap fullMap = NewPrefab<FullMap>("FullMap", prototypes);
        fullMap.Background = scrollPart("Background", fullMap, 8f, 0f);
        fullMap.ScrollLeft = scrollPart("ScrollLeft", fullMap, 1f, -1f);
        fullMap.ScrollRight = scrollPart("ScrollRight", fullMap, 1f, 1f);
        fullMap.ScrollLeftOpenOffset = new Vector3(-4f, 0f, 0f);
        fullMap.ScrollRightOpenOffset = new Vector3(4f, 0f, 0f);
        fullMap.ContentParent = child("Content", fullMap.transform);
        fullMap.ContentClipped = fullMap.ContentParent;
        ui.FullMapPrefab = fullMap;
        PanelData.dialog(ui.transform);
        return ui;
    }

    static Transform child(string name, Transform parent)
    {
        Transform child = new GameObject(name).transform;
        child.SetParent(parent, false);
        return child;
    }

    static PackedSpriteEx scrollPart(string name, FullMap fullMap, float width, float x)
    {
        PackedSpriteEx part = NewPrefab<PackedSpriteEx>(name, fullMap.transform);
        part.width = width;
        part.height = 6f;
        part.transform.localPosition = new Vector3(x, 0f, 0f);
        return part;
    }
}
