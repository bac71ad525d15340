// Stands in for the story's prefab assets (the town's level, the story states, the first spell and the spell tree's, the travel quest, the world map's markers on the gauntlet's chains) and the town scene they load (the town map with its areas and buildings, its game logic and its UI), built in code.
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class TownData
{
    const string kTownScene = "Town";

    static Transform s_prefabs;
    /// <summary>
    /// Where texts go: the prefabs, or the scene being built.
    /// </summary>
    static Transform s_texts;
    static DialogPrototype s_innWelcome;
    static StoryState s_townIntro;
    static StoryState s_harbourOpen;
    static List<LevelChain> s_destinations;
    static QuestPrototype s_travelQuest;
    static Quality s_enchanted;
    static Spell s_firstSpell;

    /// <summary>
    /// The quality the enchantment shrine gives.
    /// </summary>
    public static Quality Enchanted { get { return s_enchanted; } }

    /// <summary>
    /// The spells the spell tree offers: the first spell, then Frost.
    /// </summary>
    public static List<Spell> TreeSpells { get; private set; }

    /// <summary>
    /// The town's chain and the effects of upgrades on the game, the gate's tutorial text, the story states, the world map's destinations (the gauntlet's chains, given
    /// markers), and the town scene registered for the town's level to load. The story's prefabs
    /// are kept under an inactive holder below an active root, where the archive's component
    /// store finds what a save names.
    /// </summary>
    public static void Build(Game game, Transform prefabs)
    {
        Transform root = new GameObject("StoryPrefabs").transform;
        Object.DontDestroyOnLoad(root);
        s_prefabs = PanelData.part<Transform>("Assets", root);
        s_prefabs.gameObject.SetActive(false);
        s_texts = prefabs;
        game.TutorialPrefab.MessageTravelGate = text("MessageTravelGate", "{ClickVerb} the gate to travel to the world's dungeons.");

        LevelPrototype town = prefab<LevelPrototype>("TownLevel", s_prefabs);
        town.IsTown = true;
        town.SceneName = kTownScene;
        game.TownLevelChainPrefab = chain("Town", town);

        s_townIntro = prefab<StoryState>("TownIntroAvailable", s_prefabs);
        s_harbourOpen = prefab<StoryState>("HarbourOpen", s_prefabs);
        s_harbourOpen.RankRequired = 2;
        s_townIntro.NextState = s_harbourOpen;
        // Kept with the prefabs, so a save can name it among the dialogs read.
        s_innWelcome = welcome();

        s_destinations = new List<LevelChain>(game.GauntletManagerPrefab.LevelChainPrefabs);
        s_destinations[0].WorldMapMarkerIconId = MapMarker.IconId.Dungeon;
        s_destinations[0].WorldMapPosition = new Vector2(0.25f, 0.5f);
        s_destinations[1].WorldMapMarkerIconId = MapMarker.IconId.Cavern;
        s_destinations[1].WorldMapPosition = new Vector2(0.75f, 0.5f);
        s_travelQuest = prefab<QuestPrototype>("TravelPermit", s_prefabs);
        s_travelQuest.DisplayName = text("TravelPermitName", "Travel to");
        // The permit is used up once the player acts at the destination.
        s_travelQuest.ActionPrefabs.Add(prefab<CompleteQuestAction>("TravelPermitUsed", s_prefabs));

        s_enchanted = prefab<Quality>("Enchanted", s_prefabs);
        game.EffectManagerPrefab = prefab<EffectManager>("EffectManager", s_prefabs);
        game.EffectManagerPrefab.UpgradeEffectPrefab = PanelData.sprite("UpgradeEffect", s_prefabs, 0f, 0f, 1f, 1f);
        game.EffectManagerPrefab.SmokePlumePrefab = PanelData.part<Transform>("SmokePlume", s_prefabs).gameObject;
        s_firstSpell = prefab<Spell>("Spark", s_prefabs);
        s_firstSpell.DisplayName = text("SparkName", "Spark");
        Spell frost = prefab<Spell>("Frost", s_prefabs);
        frost.DisplayName = text("FrostName", "Frost");
        TreeSpells = new List<Spell> { s_firstSpell, frost };
        s_firstSpell.DefenseMultiplier = 0f;
        frost.DefenseMultiplier = 0f;
        s_firstSpell.ExecuteSkillPrototype = sparkSkill(game.CombatManagerPrefab);
        frost.ExecuteSkillPrototype = frostSkill(game.CombatManagerPrefab);
        SceneManager.Register(kTownScene, buildTownScene);
    }

    /// <summary>
    /// A T under parent, keyed by its name when it is saved by reference.
    /// </summary>
    static T prefab<T>(string name, Transform parent) where T : Component
    {
        T component = PanelData.part<T>(name, parent);
        ArchivePrefabComponent archivePrefab = component as ArchivePrefabComponent;
        if (archivePrefab != null)
        {
            archivePrefab.PrefabId = name;
        }
        return component;
    }

    /// <summary>
    /// A spell's skill, of its magic family, cast with the attack animation and its sound and
    /// hitting with the first damage type.
    /// </summary>
    static T spellSkill<T>(string name, SpellFamily family, CombatManager combat) where T : SkillPrototype
    {
        T skill = prefab<T>(name, s_prefabs);
        skill.Cost = new SkillCost();
        skill.FamilyPrefab = family;
        skill.InteractPriority = Interact.Priority.Magic;
        skill.AnimationExecute = Anim.Id.Attack_01;
        skill.PayloadPrefab = new List<SkillPrototype.Payload> { new SkillPrototype.Payload { DamageTypePrefab = combat.AllDamageTypePrefabs[0] } };
        skill.OnCastEffects = MonsterData.Sound(name, s_prefabs);
        return skill;
    }

    /// <summary>
    /// Spark: a bolt flies to a foe up to five cells off and in sight, and hits it with twice the
    /// damage of the spell's rank; its arrival ends the cast.
    /// </summary>
    static SkillPrototype sparkSkill(CombatManager combat)
    {
        MissileSkillPrototype skill = spellSkill<MissileSkillPrototype>("SparkSkill", combat.ElectricMagicFamilyPrefab, combat);
        skill.MaxRangeInTiles = 5;
        skill.PayloadPrefab[0].DamageScale = 2f;
        skill.ActionCompleteTrigger = SkillPrototype.ActionEndTrigger.Manual;
        skill.MissilePrefab = prefab<Missile>("SparkBolt", s_prefabs);
        skill.ScreenDecalPrefabs = new List<ScreenDecal>();
        return skill;
    }

    /// <summary>
    /// Frost: a foe up to four cells off and in sight takes half the spell's rank damage and is
    /// frozen for three turns, taking no step; the mines' golem is immune to the freeze.
    /// </summary>
    static SkillPrototype frostSkill(CombatManager combat)
    {
        ModifierSkillPrototype skill = spellSkill<ModifierSkillPrototype>("FrostSkill", combat.WaterMagicFamilyPrefab, combat);
        skill.MaxRangeInTiles = 4;
        skill.PayloadPrefab[0].DamageScale = 0.5f;
        FreezeModifierPrototype frozen = prefab<FreezeModifierPrototype>("Frozen", s_prefabs);
        frozen.DurationInTurnsDefault = 3;
        skill.ModifierPrototype = frozen;
        MonsterData.Golem.ModifierImmunities.Add(frozen);
        return skill;
    }

    static LocalizedText text(string name, string value)
    {
        return BootScene.NewText(name, s_texts, value);
    }

    static LevelChain chain(string name, LevelPrototype prototype)
    {
        LevelChain chain = prefab<LevelChain>(name, s_prefabs);
        chain.DisplayName = text(name + " Name", name);
        LevelSpec spec = PanelData.part<LevelSpec>("Level 1", chain.transform);
        spec.LevelPrototype = prototype;
        spec.MusicBackground.Add(new AudioClip { name = name + " Music", length = 90f });
        chain.LevelSpecs.Add(spec);
        return chain;
    }

    /// <summary>
    /// The town scene: its map, the UI, then the game logic in town mode (whose manager adds its
    /// menu to the UI's, and to which the areas hand themselves), then the town's areas with their buildings. The main
    /// camera sees x from -8.9 to 8.9 and y from -5 to 5 round its position; the town square's
    /// inn, shrine and gate stand at (-3, 1), (3, 1) and (0, -2), the harbour's smithy, shown once
    /// the story opens the harbour, at (6, -1). The square's story gem, whose goal is the opened
    /// harbour, is at (-6, 3). The inn and the smithy list a detail each on their pages.
    /// </summary>
    static void buildTownScene()
    {
        Map map = new GameObject("Map").AddComponent<Map>();
        map.gameObject.AddComponent<TownGenerator>();
        map.SceneWorldBounds = new Bounds(Vector3.zero, new Vector3(12f, 6f, 0f));

        GameObject ui = new GameObject("GameLogicUI");
        ui.SetActive(false);
        Transform prototypes = PanelData.part<Transform>("ScenePrefabs", ui.transform);
        prototypes.gameObject.SetActive(false);
        s_texts = prototypes;
        GameLogicUI gameLogicUI = ui.AddComponent<GameLogicUI>();
        gameLogicUI.FloatyManagerPrefab = PanelData.part<FloatyManager>("FloatyManager", prototypes);
        PanelData.BuildUI(gameLogicUI, prototypes);
        gameLogicUI.EnchantmentShrineUIPrefab = shrineUI(prototypes);
        gameLogicUI.QuestListingPrefab = PanelData.part<QuestListing>("QuestListing", prototypes);
        gameLogicUI.QuestListingPrefab.TextName = PanelData.part<SpriteTextEx>("TextName", gameLogicUI.QuestListingPrefab.transform);
        foreach (MonoBehaviour prefab in new MonoBehaviour[] { gameLogicUI.EnchantmentShrineUIPrefab, gameLogicUI.QuestListingPrefab })
        {
            prefab.gameObject.SwitchToLayer(Render.Layer.UI, true);
        }
        ui.SetActive(true);

        GameObject logic = new GameObject("GameLogic");
        logic.SetActive(false);
        GameLogicManager gameLogic = logic.AddComponent<GameLogicManager>();
        gameLogic.WorldSoundManagerPrefab = PanelData.part<WorldSoundManager>("WorldSoundManager", prototypes);
        gameLogic.WorldSoundManagerPrefab.WorldSoundPrefab = PanelData.part<WorldSound>("WorldSound", prototypes);
        gameLogic.HudPrefab = PanelData.part<Hud>("Hud", prototypes);
        gameLogic.HudPrefab.MinimapParent = PanelData.part<Transform>("MinimapAnchor", gameLogic.HudPrefab.transform);
        gameLogic.GameModeManagerPrefab = townManager(prototypes);
        logic.SetActive(true);

        GameObject areas = new GameObject("Areas");
        areas.SetActive(false);
        areas.transform.SetParent(map.transform, false);
        AreaMap areaMap = areas.AddComponent<AreaMap>();
        Area square = area("Square", 1, areas.transform, null);
        Buildable inn = building<Buildable>("Inn", square, -3f, 1f, DualWindowUI.PageId.InnUI, 50);
        inn.InteractDialogs.Add(s_innWelcome);
        detail(inn, Property.HealthBonusOfRank, 10f);
        square.StoryProgress = gem(square, -6f, 3f, "Open the harbour", s_townIntro, s_harbourOpen);
        EnchantmentShrineBuildable shrine = building<EnchantmentShrineBuildable>("Enchantment Shrine", square, 3f, 1f, DualWindowUI.PageId.EnchantmentShrineUI, 100);
        shrine.Actor.InventoryPrototypes = new List<InventoryPrototype> { inventory(Inventory.Id.EnchantmentModifierTarget, 1) };
        EnchantmentShrine enchanting = shrine.gameObject.AddComponent<EnchantmentShrine>();
        enchanting.RankLimitPerShrineRank = 2;
        enchanting.EnchantQualityPrefab = s_enchanted;
        TravelGate gate = building<TravelGate>("Travel Gate", square, 0f, -2f, DualWindowUI.PageId.Invalid, 0);
        gate.DestinationPrefabs = new List<LevelChain>(s_destinations);
        gate.TravelQuestPrototype = s_travelQuest;
        Area harbour = area("Harbour", 2, areas.transform, s_harbourOpen);
        Buildable smithy = building<Buildable>("Smithy", harbour, 6f, -1f, DualWindowUI.PageId.BuildableUI, 40);
        smithy.DetailsDisplayText = text("SmithyDetails", "Forges the town's tools.");
        detail(smithy, Property.DefenseBonusOfRank, 0.5f);
        areaMap.AreaLayout.Areas = new List<Area> { square, harbour };
        areas.SetActive(true);
        s_texts = s_prefabs;
    }

    /// <summary>
    /// The town in story mode: the player is given the first spell and levelled to rank 2, which
    /// opens the harbour, and the story's intro, which the inn's welcome waits for, is reached on
    /// every start in town. Its feedback button stands in the UI's top right corner.
    /// </summary>
    static TownManager townManager(Transform prototypes)
    {
        TownManager town = PanelData.part<TownManager>("TownManager", prototypes);
        town.StoryStateTownIntroAvailablePrefab = s_townIntro;
        town.FirstSpellPrefab = s_firstSpell;
        town.CameraZoom = 5f;
        town.InteractIndicatorPrefab = PanelData.part<InteractIndicator>("InteractIndicator", prototypes);
        town.ManageStructurePrefab = PanelData.part<ContextMenu>("ManageStructure", prototypes);
        PanelData.button("ButtonManage", town.ManageStructurePrefab.transform, 0f, 1f, town.ManageStructurePrefab, "OnManage");
        town.ManageStructurePrefab.gameObject.SwitchToLayer(Render.Layer.UI, true);
        PanelData.button("ButtonFeedback", town.transform, 7.5f, 4.4f, town, "OnGiveFeedback", 2f, 1f).gameObject.SwitchToLayer(Render.Layer.UI, true);
        town.TownCinematics = PanelData.part<TownCinematics>("TownCinematics", prototypes);
        town.TownCinematics.CinematicTownIntroPrefab = BootScene.NewCinematic("TownIntro", prototypes, "The harbour town wakes under a grey sky.", "Below it, the old dungeons stir.");
        Sound tap = PanelData.part<Sound>("SoundTap", prototypes);
        tap.AudioClips = new List<AudioClip> { new AudioClip { name = "Tap", length = 0.1f } };
        town.BuildableControlAudio = new ControlAudio { SoundActiveOn = tap, SoundActiveOff = tap };
        town.InputListenerPrefab = PanelData.part<TownInputListener>("TownInput", prototypes);
        town.GameModeUIPrefab = townUI(prototypes);
        return town;
    }

    /// <summary>
    /// The town's UI: the buildings' and the inn's pages, the world map with a marker for each
    /// icon the destinations use, the travel scroll, and panels with nothing to show yet.
    /// </summary>
    static TownUI townUI(Transform prototypes)
    {
        TownUI ui = PanelData.part<TownUI>("TownUI", prototypes);
        ui.BuildableUIPrefab = buildablePage<BuildableUI>("BuildableUI", prototypes);
        InnUI inn = buildablePage<InnUI>("InnUI", prototypes);
        inn.TextMessage = PanelData.part<SpriteTextEx>("TextMessage", inn.transform, 0f, 1f);
        inn.TextMessage.Text = "Choose the guest who joins you next.";
        inn.TextNoGuests = PanelData.part<SpriteTextEx>("TextNoGuests", inn.transform, 0f, 1f);
        inn.TextNoGuests.Text = "No guests are staying at the inn.";
        inn.ButtonDebugReadyNow = PanelData.button("ButtonDebugReadyNow", inn.transform, 3f, 3.5f, inn, "DebugReadyNow");
        inn.GuestUIs = new List<GuestUI>();
        string[] methods = { "OnSelectGuest1", "OnSelectGuest2", "OnSelectGuest3" };
        for (int i = 0; i < methods.Length; i++)
        {
            GuestUI guest = PanelData.part<GuestUI>("Guest" + (i + 1), inn.transform, 0f, -0.5f - 1.2f * i);
            guest.TextName = PanelData.part<SpriteTextEx>("TextName", guest.transform);
            guest.NextRecruitMark = PanelData.part<Transform>("NextRecruitMark", guest.transform, -1.5f, 0f).gameObject;
            PanelData.button("Button", guest.transform, 0f, 0f, inn, methods[i], 3f, 1f);
            inn.GuestUIs.Add(guest);
        }
        ui.InnUIPrefab = inn;
        ui.QuestUIPrefab = PanelData.panel<QuestUI>("QuestUI", prototypes);
        ui.DialogUIPrefab = PanelData.dialog(prototypes);
        ui.DialogUIPrefab.NextIcon.FadableSetAlpha(0f);
        ui.ItemAdvancementUIPrefab = PanelData.panel<ItemAdvancementUI>("ItemAdvancementUI", prototypes);
        ui.VaultUIPrefab = PanelData.panel<VaultUI>("VaultUI", prototypes);
        ui.WorldMapPrefab = worldMap(prototypes);
        ui.TravelUIPrefab = travelUI(prototypes);
        foreach (MonoBehaviour prefab in new MonoBehaviour[] { ui.BuildableUIPrefab, ui.InnUIPrefab, ui.WorldMapPrefab, ui.TravelUIPrefab })
        {
            prefab.gameObject.SwitchToLayer(Render.Layer.UI, true);
        }
        return ui;
    }

    /// <summary>
    /// A building's page: its name at the top, its details, its rank and its upgrade button below.
    /// </summary>
    static T buildablePage<T>(string name, Transform prototypes) where T : BuildableUI
    {
        T page = PanelData.panel<T>(name, prototypes);
        page.BackgroundImage = PanelData.sprite("Background", page.transform, 0f, 0f, 8f, 9f);
        page.ActorName = PanelData.part<SpriteTextEx>("ActorName", page.transform, 0f, 4f);
        page.BuildableDetails = PanelData.part<SpriteTextEx>("BuildableDetails", page.transform, 0f, 3f);
        page.ExperienceUI = PanelData.part<ExperienceUI>("ExperienceUI", page.transform, -3f, 3.5f);
        page.ExperienceUI.TextRank = PanelData.part<SpriteTextEx>("TextRank", page.ExperienceUI.transform);
        page.ExperienceUI.LocRank = text("LocBuildingRank", "Rank {Value}");
        page.UpgradeControl = upgradeControl("UpgradeControl", page.transform, 0f, -4f, page, "OnUpgrade", "Upgrade: {Value} gold");
        page.PortraitLocation = PanelData.part<Transform>("PortraitLocation", page.transform, 0f, 2f);
        page.PropertiesLocation = PanelData.part<Transform>("PropertiesLocation", page.transform, -3f, 0f);
        return page;
    }

    static UpgradeControl upgradeControl(string name, Transform parent, float x, float y, MonoBehaviour script, string method, string cost)
    {
        UpgradeControl control = PanelData.part<UpgradeControl>(name, parent, x, y);
        control.TextPrimary = PanelData.part<SpriteTextEx>("TextPrimary", control.transform);
        control.LocCost = text(name + "Cost", cost);
        PanelData.button("Button", control.transform, 0f, 0f, script, method, 3f, 1f);
        return control;
    }

    /// <summary>
    /// The shrine's page, active, as it shows and hides by its alpha: its name, what it enchants,
    /// the target slot, the instructions, the enchant button with its cost, and the upgrade button
    /// of a built shrine.
    /// </summary>
    static EnchantmentShrineUI shrineUI(Transform prototypes)
    {
        EnchantmentShrineUI page = PanelData.part<EnchantmentShrineUI>("EnchantmentShrineUI", prototypes);
        page.BackgroundImage = PanelData.sprite("Background", page.transform, 0f, 0f, 8f, 9f);
        page.LabelName = PanelData.part<SpriteTextEx>("LabelName", page.transform, 0f, 4f);
        page.LabelDescription = PanelData.part<SpriteTextEx>("LabelDescription", page.transform, 0f, 3f);
        page.LabelUsesRemaining = PanelData.part<SpriteTextEx>("LabelUsesRemaining", page.transform, 0f, 2.5f);
        page.LabelInstructions = PanelData.part<SpriteTextEx>("LabelInstructions", page.transform, 0f, -1.5f);
        page.ExperienceUI = PanelData.part<ExperienceUI>("ExperienceUI", page.transform, -3f, 3.5f);
        page.ExperienceUI.TextRank = PanelData.part<SpriteTextEx>("TextRank", page.ExperienceUI.transform);
        page.ExperienceUI.LocRank = text("LocShrineRank", "Rank {Value}");
        page.GridTarget = PanelData.grid<InventoryGrid>("GridTarget", page.transform, 0f, 0.5f, 1, 1);
        page.TransformEnchantPosBuildable = PanelData.part<Transform>("EnchantPosBuildable", page.transform, 0f, -2.5f);
        page.TransformEnchantPosUsable = PanelData.part<Transform>("EnchantPosUsable", page.transform, 0f, -3.5f);
        page.TransformEnchantControls = PanelData.part<Transform>("EnchantControls", page.TransformEnchantPosBuildable);
        page.EnchantControl = upgradeControl("EnchantControl", page.TransformEnchantControls, 0f, 0f, page, "OnEnchant", "Enchant: {Value} gold");
        page.TransformBuildableControls = PanelData.part<Transform>("BuildableControls", page.transform, 0f, -4f);
        page.UpgradeControl = upgradeControl("UpgradeControl", page.TransformBuildableControls, 0f, 0f, page, "OnUpgrade", "Upgrade: {Value} gold");
        page.TextInstructionsAdd = text("ShrineAdd", "Put an item to enchant in the slot.");
        page.TextInstructionsInvalid = text("ShrineInvalid", "This item can't be enchanted.");
        page.TextInstructionsUpgradeNeeded = text("ShrineUpgradeNeeded", "Upgrade the shrine to enchant this item.");
        page.TextInstructionsItemTooAdvanced = text("ShrineTooAdvanced", "This item is beyond the shrine.");
        page.TextDescriptionLimited = text("ShrineLimited", "Enchants items up to rank {Rank}.");
        page.TextDescriptionUnlimited = text("ShrineUnlimited", "Enchants items of any rank.");
        page.TextUsesRemaining = text("ShrineUses", "{Count} uses left");
        return page;
    }

    /// <summary>
    /// The world map's scroll, 8 by 6, like the full map's, with the destinations' markers on its
    /// content, and the debug button that makes the destinations anew.
    /// </summary>
    static WorldMap worldMap(Transform prototypes)
    {
        WorldMap map = PanelData.part<WorldMap>("WorldMap", prototypes);
        map.Background = PanelData.sprite("Background", map.transform, 0f, 0f, 8f, 6f);
        map.ScrollLeft = PanelData.sprite("ScrollLeft", map.transform, -1f, 0f, 1f, 6f);
        map.ScrollRight = PanelData.sprite("ScrollRight", map.transform, 1f, 0f, 1f, 6f);
        map.ScrollLeftOpenOffset = new Vector3(-4f, 0f, 0f);
        map.ScrollRightOpenOffset = new Vector3(4f, 0f, 0f);
        map.ContentParent = PanelData.part<Transform>("Content", map.transform);
        map.ContentClipped = map.ContentParent;
        map.MarkerParent = PanelData.part<Transform>("Markers", map.ContentParent);
        map.TravelToTitlePrefab = text("TravelToTitle", "Travel");
        map.TravelToTextPrefab = text("TravelToText", "Travel to {Value}?");
        map.ButtonDebugRegen = PanelData.button("ButtonDebugRegen", map.ContentParent, 3.5f, 2.5f, map, "OnDebugRegenerateQuests");
        map.MapMarkerPrefabs = new List<MapMarker>();
        foreach (MapMarker.IconId icon in new[] { MapMarker.IconId.Dungeon, MapMarker.IconId.Cavern })
        {
            MapMarker marker = PanelData.part<MapMarker>("Marker" + icon, prototypes);
            marker.MarkerIconId = icon;
            marker.GetComponent<UIButtonEx>().width = 1f;
            marker.GetComponent<UIButtonEx>().height = 1f;
            marker.gameObject.SwitchToLayer(Render.Layer.UI, true);
            map.MapMarkerPrefabs.Add(marker);
        }
        return map;
    }

    /// <summary>
    /// The travel scroll, 6 by 5, open in front of the world map: the destination's name and
    /// marker, its quest, and OK and Cancel at the bottom.
    /// </summary>
    static TravelUI travelUI(Transform prototypes)
    {
        TravelUI scroll = PanelData.part<TravelUI>("TravelUI", prototypes);
        scroll.transform.localPosition = new Vector3(0f, 0f, -2f);
        scroll.Background = PanelData.sprite("Background", scroll.transform, 0f, 0f, 6f, 5f);
        scroll.Content = PanelData.part<Transform>("Content", scroll.transform);
        scroll.InputController = PanelData.button("InputController", scroll.transform, 0f, 0f, null, null, 6f, 5f, 0.5f);
        scroll.TextDestination = PanelData.part<SpriteTextEx>("TextDestination", scroll.Content, 0f, 2f);
        scroll.TextDifficultyHeader = PanelData.part<SpriteTextEx>("TextDifficultyHeader", scroll.Content, 0f, 0.5f);
        scroll.DestinationIconParent = PanelData.part<Transform>("DestinationIcon", scroll.Content, 0f, 1f);
        scroll.DifficultyIconParent = PanelData.part<Transform>("DifficultyIcons", scroll.Content, 1f, 0.5f);
        scroll.QuestListingParent = PanelData.part<Transform>("QuestListing", scroll.Content, 0f, -0.5f);
        PanelData.button("ButtonOk", scroll.Content, -1.5f, -1.8f, scroll, "OnOk");
        PanelData.button("ButtonCancel", scroll.Content, 1.5f, -1.8f, scroll, "OnCancel");
        return scroll;
    }

    static Area area(string name, int id, Transform parent, StoryState unlockAt)
    {
        Area area = PanelData.part<Area>(name, parent);
        area.Id = id;
        area.StartsUnlocked = unlockAt == null;
        area.UnlockAtStoryState = unlockAt;
        area.Buildings = PanelData.part<Transform>("Buildings", area.transform);
        return area;
    }

    /// <summary>
    /// A building of rank 1 standing at x, y, shown on its page, with one upgrade for the gold
    /// (none for 0).
    /// </summary>
    static T building<T>(string name, Area area, float x, float y, DualWindowUI.PageId page, int upgradeCost) where T : Buildable
    {
        T building = PanelData.part<T>(name, area.Buildings, x, y);
        Actor actor = building.gameObject.AddComponent<Actor>();
        actor.DisplayName = text(name + " Name", name);
        actor.InitialProperties = building.gameObject.AddComponent<PropertyCollectionPrototype>();
        PropertyInitialValue rank = new PropertyInitialValue();
        rank.Definition = PropertyDefinitionManager.Instance.GetDefinition(Property.RankBase);
        rank.IntValueMin = 1;
        actor.InitialProperties.InitialValues = new List<PropertyInitialValue> { rank };
        building.UIPageId = page;
        if (upgradeCost > 0)
        {
            building.UpgradeCosts.Add(upgradeCost);
        }
        return building;
    }

    /// <summary>
    /// A property the building's page lists in its details, with the building's value of it.
    /// </summary>
    static void detail(Buildable building, Property property, float value)
    {
        PropertyInitialValue initial = new PropertyInitialValue();
        initial.Definition = PropertyDefinitionManager.Instance.GetDefinition(property);
        initial.FloatValueMin = value;
        building.Actor.InitialProperties.InitialValues.Add(initial);
        building.DetailProperties.Add(initial.Definition);
    }

    /// <summary>
    /// The area's story gem at x, y, 1 by 1, whose goal is the story states; held, it tells how
    /// far the goal has come.
    /// </summary>
    static StoryProgress gem(Area area, float x, float y, string goal, params StoryState[] states)
    {
        StoryProgress gem = PanelData.part<StoryProgress>("StoryGem", area.transform, x, y);
        gem.LocQuestCompleted = text(area.name + "Goal", goal);
        gem.GoalStates = new List<StoryState>(states);
        gem.Glyph = PanelData.sprite("Glyph", gem.transform, 0f, 0f, 0.5f, 0.5f);
        gem.gameObject.AddComponent<ProgressGemTooltip>().StoryProgress = gem;
        UIButtonEx hold = gem.gameObject.AddComponent<UIButtonEx>();
        hold.width = 1f;
        hold.height = 1f;
        return gem;
    }

    static InventoryPrototype inventory(Inventory.Id id, int capacity)
    {
        InventoryPrototype inventory = prefab<InventoryPrototype>("Inventory" + id, s_texts);
        inventory.Id = id;
        inventory.Capacity = capacity;
        return inventory;
    }

    /// <summary>
    /// The innkeeper's welcome, offered once the story's intro is reached.
    /// </summary>
    static DialogPrototype welcome()
    {
        DialogPrototype dialog = prefab<DialogPrototype>("InnWelcome", s_prefabs);
        dialog.AvailableAtStoryState = s_townIntro;
        dialog.Lines.Add(text("InnWelcome1", "Welcome to town, traveller."));
        dialog.Lines.Add(text("InnWelcome2", "Rest here whenever the dungeons wear you down."));
        return dialog;
    }
}
