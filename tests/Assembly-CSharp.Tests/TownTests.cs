/*
 * Checks the town of a story game through its managers, UI pages and scripted input: the intro
 * cinematic, building dialogs and menus, camera dragging, gold upgrades and enchanting, the inn's
 * recruit choice, world map travel, and what a save or continued game keeps. Most tests begin with
 * story(), which boots a scene, starts a story game, taps through the intro and stores a fresh
 * prefab holder in s_prefabs. prefab<T>() builds into that holder, so it may only be called after
 * story(). Other tests run the whole program on scripted input lines of taps, waits and keys and
 * then check its log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class TownTests
{
    /// <summary>
    /// Shared by story() and prefab&lt;T&gt;(): each story() call replaces it, and before that call
    /// it still holds an earlier test's holder, or null.
    /// </summary>
    static Transform s_prefabs;

    /// <summary>
    /// A new story game, its town intro tapped through, and a holder for the test's own prefabs.
    /// </summary>
    static Player story()
    {
        Boot.Scene();
        Game.Instance.NewGame(GameSettings.Mode.Story);
        // The intro test shows that a Cinematic exists after this one frame; skipIntro stops as
        // soon as it finds none, so without the frame the intro could be left running.
        Boot.Frames(1);
        skipIntro();
        s_prefabs = Boot.NewPrefabs();
        return Player.GetPlayer(Player.Index.One);
    }

    static T prefab<T>(string name) where T : Component
    {
        // Builds into the current test's holder from s_prefabs.
        return Boot.Prefab<T>(name, s_prefabs);
    }

    static Actor building(string name)
    {
        // Single throws when no actor, or more than one actor, has the name, so a missing or
        // doubled building fails here instead of one being chosen.
        return MapBase.Instance.EnumerateActors().Single(actor => actor.name == name);
    }

    static Vector2 onScreen(Actor actor)
    {
        // Centre of the actor's screen bounds under the main camera, with z dropped so it can be
        // passed as a tap position.
        Vector3 centre = actor.ScreenBounds(CameraManager.Instance.MainCamera).center;
        return new Vector2(centre.x, centre.y);
    }

    static void skipIntro()
    {
        // At most 20 rounds of 100 frames and a tap while any Cinematic remains, so an intro that
        // never ends stops the loop after 2000 frames instead of hanging the test.
        for (int i = 0; i < 20 && UnityEngine.Object.FindObjectOfType<Cinematic>() != null; i++)
        {
            Boot.Frames(100);
            Boot.Tap();
        }
        Boot.Frames(5);
    }

    [Fact]
    public void AContinuedStoryKeepsTheStatesTipsAndDialogsItReachedAndDoesNotReplayThem()
    {
        // A fresh data folder, so the second run below continues only what the first run saved.
        Boot.NewDataFolder();
        // Through the intro, then the inn's welcome is read.
        Assert.Equal(0, Program.Run(new[] { "story" }, new StringReader(Boot.StoryIntro + "tap 424 468\nwait 60\ntap 10 10\nwait 30\ntap 10 10\nwait 30\n")));
        // Reset between the two runs, as StartTests does before its run.
        PlayerLoop.Reset();
        string log = Boot.LogOf(() => Assert.Equal(0, Program.Run(new[] { "continue", "0" }, new StringReader("wait 10\ntap 424 468\nwait 60\n"))));
        // The inn tap in the continued game opens the menu without the inn dialog, so the dialog's
        // read mark survived the save.
        Assert.Contains("Opened menu", log);
        Assert.DoesNotContain("Dialog: Inn", log);
        Assert.True(Storyline.Instance.IsStateActivated(TownManager.Instance.StoryStateTownIntroAvailablePrefab));
        Assert.Null(UnityEngine.Object.FindObjectOfType<Cinematic>());
        // The gate's tip was said before the save.
        Assert.DoesNotContain("Travel Gate:", log);
    }

    [Fact]
    public void ANewStoryPlaysTheTownIntroWithInputOffUntilItEnds()
    {
        Boot.Scene();
        Game.Instance.NewGame(GameSettings.Mode.Story);
        Boot.Frames(1);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<Cinematic>());
        // skipIntro runs inside LogOf so that the cinematic's end message is captured.
        Assert.Contains("Town cinematic TownIntro ends", Boot.LogOf(skipIntro));
        Assert.Null(UnityEngine.Object.FindObjectOfType<Cinematic>());
    }

    static void drag(Vector2 from, Vector2 to)
    {
        // Presses at 11 evenly spaced points, steps 0 to 10, one frame each. From (640, 360) to
        // (540, 310), step 5 presses at (590, 335). The release at the end point and one more
        // frame finish the gesture.
        for (int step = 0; step <= 10; step++)
        {
            Input.Press(from + (to - from) * (step / 10f));
            Boot.Frames(1);
        }
        Input.Release(to);
        Boot.Frames(1);
    }

    static ContextMenu openMenu()
    {
        // Null when no active ContextMenu is under the manager, which the tests read as no menu
        // being open.
        return ContextMenuManager.Instance.GetComponentInChildren<ContextMenu>();
    }

    /// <summary>
    /// The building's page, opened as its menu's manage option opens it.
    /// </summary>
    static void managePage(Player player, Actor subject)
    {
        // Fails here when the menu is vetoed, as a quest does in
        // AQuestVetoesTheMenuOfABuildingInItsCast.
        Assert.True(TownManager.Instance.OpenRingMenu(player, subject));
        openMenu().OnManage();
    }

    static Actor give(Actor prefab, Inventory inventory, int rank = 1)
    {
        // Creates a new actor of the given rank and moves it into the inventory; the assert fails
        // if the move is refused.
        ActorSpec spec = new ActorSpec(prefab);
        spec.Rank = rank;
        Actor actor = MapBase.Instance.CreateActor(spec);
        Assert.True(actor.ChangeInventoryLocation(new InventoryLocation(inventory, -1)));
        return actor;
    }

    static Inventory inventory(Actor owner, Inventory.Id id)
    {
        // The prototype is named after the enum value, for example InventoryAreaKey, and holds 4;
        // the owner's inventory is obtained from it.
        InventoryPrototype prototype = prefab<InventoryPrototype>("Inventory" + id);
        prototype.Id = id;
        prototype.Capacity = 4;
        return owner.GetInventoryByPrototype(prototype, true);
    }

    /// <summary>
    /// An ITownCinematic that counts each BeginCinematic call in Begun and answers with Answer.
    /// Running keeps it at the head of the town's queue until it is completed, while None lets the
    /// queue pass straight on, as the queue test shows.
    /// </summary>
    class TestCinematic : ITownCinematic
    {
        public TownCinematic.State Answer = TownCinematic.State.Running;
        public int Begun;

        public TownCinematic.State BeginCinematic(TownCinematic.Id cinematicId)
        {
            Begun++;
            return Answer;
        }
    }

    [Fact]
    public void ANewStoryBeginsInTownWithTheFirstSpellRankTwoAndTheAreasTheStoryReached()
    {
        Player player = null;
        // story() runs inside LogOf so the story states reached during setup are in the log.
        string log = Boot.LogOf(() => player = story());

        Assert.True(MapBase.Instance.IsTown);
        Assert.False(player.IsInWorld());
        Assert.NotNull(player.GetSpell(TownManager.Instance.FirstSpellPrefab));
        Assert.Equal(2, player.GetRankBase());
        Assert.Contains("The story reached TownIntroAvailable", log);
        Assert.Contains("The story reached HarbourOpen", log);
        Assert.True(TownManager.Instance.AreaMap.AreaLayout.Areas.All(area => area.IsUnlocked));
        // Assert.Equal compares the sequences in order, so the order of EnumerateActors is checked
        // too, with the player left out.
        Assert.Equal(new[] { "Inn", "Enchantment Shrine", "Travel Gate", "Smithy" }, MapBase.Instance.EnumerateActors().Where(actor => actor != player).Select(actor => actor.name));
        Assert.Equal(2, Game.Instance.LevelChains.EnumerateLevelChains().Count(chain => chain.IsVisibleOnWorldMap()));
    }

    [Fact]
    public void AKeyUnlocksItsAreaOnEnteringTownOnlyWhenMarkedSo()
    {
        Player player = story();
        // The area is filled in while its object is inactive, so whatever runs when it becomes
        // active already sees Id and Buildings.
        GameObject vaultObject = new GameObject("Vault");
        vaultObject.SetActive(false);
        Area vault = vaultObject.AddComponent<Area>();
        vault.Id = 3;
        vault.Buildings = new GameObject("Buildings").transform;
        vault.Buildings.SetParent(vault.transform, false);
        vaultObject.SetActive(true);
        TownManager.Instance.AreaMap.AreaLayout.Areas.Add(vault);
        // AreaId 3 points the key at the vault, whose Id was set to 3 above.
        AreaKey key = give(prefab<Actor>("VaultKey"), inventory(player, Inventory.Id.AreaKey)).gameObject.AddComponent<AreaKey>();
        key.AreaId = 3;
        // Buildings was created active, so false here shows the locked area switched it off once
        // the vault became active.
        Assert.False(vault.Buildings.gameObject.activeSelf);

        // With UnlockWhenEnteringTown unset the key is ignored; the second call, with it set,
        // unlocks the area and turns its buildings back on.
        TownManager.Instance.UnlockNewAreas(player, false);
        Assert.False(vault.IsUnlocked);
        key.UnlockWhenEnteringTown = true;
        TownManager.Instance.UnlockNewAreas(player, false);
        Assert.True(vault.IsUnlocked);
        Assert.True(vault.Buildings.gameObject.activeSelf);
    }

    [Fact]
    public void TappingABuildingPlaysItsUnreadDialogThenOpensItsMenu()
    {
        Player player = story();
        Actor inn = building("Inn");
        // The inn starts with its interact indicator showing; after the dialog the indicator is
        // hidden.
        Assert.True(inn.GetComponentInChildren<InteractIndicator>().gameObject.activeSelf);

        Assert.Contains("Welcome to town, traveller.", Boot.LogOf(() =>
        {
            // Tapping the inn's screen centre plays its unread dialog, and the 40 frames pass
            // before the camera is checked as centred on it.
            Boot.Tap(onScreen(inn));
            Boot.Frames(40);
        }));
        Assert.True(inn.Buildable.IsCenteredOnScreen());
        Assert.True(TownUI.Instance.DialogUI.gameObject.activeSelf);
        Assert.Equal(1f, TownUI.Instance.DialogUI.NextIcon.FadableGetAlpha());
        // The dialog comes first, so no menu is open yet.
        Assert.Null(openMenu());

        // Taps at (100, 100) land away from the inn; two of them go through the dialog, and only
        // after it closes does the menu open.
        Boot.Tap(new Vector2(100f, 100f));
        Boot.Tap(new Vector2(100f, 100f));
        Assert.Equal(0f, TownUI.Instance.DialogUI.NextIcon.FadableGetAlpha());
        Assert.False(TownUI.Instance.DialogUI.gameObject.activeSelf);
        // Passing true is needed here because the indicator's object is now inactive and the
        // default lookup skips inactive objects.
        Assert.False(inn.GetComponentInChildren<InteractIndicator>(true).gameObject.activeSelf);
        Assert.NotNull(openMenu());

        // A tap elsewhere closes the menu; once the inn has been interacted with, tapping it opens
        // the menu straight away.
        Boot.Tap(new Vector2(100f, 100f));
        Assert.Null(openMenu());
        Assert.Contains("Opened menu ManageStructure(Clone) for Inn", Boot.LogOf(() => Boot.Tap(onScreen(inn))));
        Assert.True(inn.Buildable.HasInteracted());
    }

    [Fact]
    public void AQuestVetoesTheMenuOfABuildingInItsCast()
    {
        Player player = story();
        Actor smithy = building("Smithy");
        QuestPrototype prototype = prefab<QuestPrototype>("Embargo");
        // The quest's prototype puts the smithy in its cast and rejects the CanOpenBuildableMenu
        // query, so while the quest is accepted and incomplete it vetoes the smithy's menu.
        prototype.CastMemberPrefabs.Add(smithy);
        prototype.RejectedQueries.Add(Quest.Query.Id.CanOpenBuildableMenu);
        Quest quest = new Quest();
        quest.Id = (Quest.IID)99;
        quest.Prototype = prototype;
        Assert.True(quest.Accept(player.Quests));

        Assert.False(TownManager.Instance.OpenRingMenu(player, smithy));
        Assert.Null(openMenu());
        // Completing the quest lifts the veto.
        quest.IsComplete = true;
        Assert.True(TownManager.Instance.OpenRingMenu(player, smithy));
    }

    [Fact]
    public void DraggingMovesTheTownCameraWithTheFingerUpToTheSceneBounds()
    {
        story();
        Transform camera = CameraManager.Instance.MainCamera.transform;

        // Both axes move 5 world units per 360 pixels, since 100 / 640 × 5 × 1280 / 720 equals 100
        // / 360 × 5. Starting from the origin, the camera moves opposite to the finger, which goes
        // 100 pixels left and 50 down, so x ≈ 1.389 and y ≈ 0.694.
        drag(new Vector2(640f, 360f), new Vector2(540f, 310f));
        Assert.Equal(100f / 640f * 5f * 1280f / 720f, camera.position.x, 3);
        Assert.Equal(50f / 360f * 5f, camera.position.y, 3);
        // A drag does not open a menu.
        Assert.Null(openMenu());

        // This drag goes 800 pixels left and 400 up. Unclamped, that would put the camera at about
        // 1.389 + 11.111 = 12.5 and 0.694 − 5.556 ≈ −4.861; the scene bounds stop it at 6 and −3.
        drag(new Vector2(900f, 300f), new Vector2(100f, 700f));
        Assert.Equal(6f, camera.position.x, 3);
        Assert.Equal(-3f, camera.position.y, 3);
    }

    [Fact]
    public void TownCinematicsRunOneAtATimeWithInputOffAndIgnoreADuplicateOrAnOutOfTurnCompletion()
    {
        story();
        TownManager town = TownManager.Instance;
        // Seen records the input that reaches this listener, which shows whether input is off
        // while a cinematic runs.
        TestListener listener = new TestListener { Consume = true };
        InputManager.Instance.PushListener(listener);
        TestCinematic first = new TestCinematic();
        TestCinematic second = new TestCinematic();
        TestCinematic skipped = new TestCinematic { Answer = TownCinematic.State.None };

        // first begins at once as the head of the queue; skipped and second wait behind it.
        town.QueueTownCinematic(first, TownCinematic.Id.TownIntro);
        town.QueueTownCinematic(skipped, TownCinematic.Id.TownIntro);
        town.QueueTownCinematic(second, TownCinematic.Id.TownIntro);
        string log = Boot.LogOf(() =>
        {
            // Queuing first again and completing second out of turn are both refused with a log
            // message, and neither changes a count.
            town.QueueTownCinematic(first, TownCinematic.Id.TownIntro);
            town.CompleteTownCinematic(second, TownCinematic.Id.TownIntro);
        });
        Assert.Equal(new[] { 1, 0, 0 }, new[] { first.Begun, skipped.Begun, second.Begun });
        Assert.Contains("is already in queue", log);
        Assert.Contains("is not the head of queue", log);
        Boot.Tap(new Vector2(100f, 100f));
        Assert.Empty(listener.Seen);

        // Completing first begins skipped, whose None answer moves the queue straight on to
        // second, so all three have begun once.
        town.CompleteTownCinematic(first, TownCinematic.Id.TownIntro);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { first.Begun, skipped.Begun, second.Begun });
        Boot.Tap(new Vector2(100f, 100f));
        Assert.Empty(listener.Seen);
        // Input stays off until second, the last running cinematic, completes; after that one tap
        // reaches the listener as two entries in Seen.
        town.CompleteTownCinematic(second, TownCinematic.Id.TownIntro);
        Boot.Tap(new Vector2(100f, 100f));
        Assert.Equal(2, listener.Seen.Count);
    }

    [Fact]
    public void TheGateSaysItsTutorialOnceItLeadsSomewhere()
    {
        story();
        TravelGate gate = MapBase.Instance.TownTravelGate;
        Tutorial.Instance.Complete(Tutorial.Id.TravelGate, false);
        // With every destination cleared and the gate's quests regenerated, no destination is
        // valid and the tutorial says nothing.
        gate.DestinationPrefabs.Clear();
        gate.Quests.TryGenerateQuests(Player.GetPlayer(Player.Index.One), true);
        Assert.False(gate.IsAnyDestinationValid());
        Assert.Equal("", Boot.LogOf(() => TownManager.Instance.TryTravelTutorial()));

        // One destination makes the gate lead somewhere: the tip is said once, and a second try
        // stays silent.
        gate.DestinationPrefabs.Add(Game.Instance.GauntletManagerPrefab.LevelChainPrefabs[0]);
        gate.Quests.TryGenerateQuests(Player.GetPlayer(Player.Index.One), false);
        Assert.Equal("Travel Gate: click the gate to travel to the world's dungeons.\n", Boot.LogOf(() => TownManager.Instance.TryTravelTutorial()));
        Assert.Equal("", Boot.LogOf(() => TownManager.Instance.TryTravelTutorial()));
    }

    [Fact]
    public void ABuildingsPageShowsItAndUpgradesItForGold()
    {
        Player player = story();
        Actor smithy = building("Smithy");
        managePage(player, smithy);
        BuildableUI page = BuildableUI.Instance;
        Assert.Same(smithy, page.Subject);
        Assert.Equal("Smithy", page.ActorName.Text);
        Assert.Equal("Forges the town's tools.", page.BuildableDetails.Text);
        Assert.Equal("Rank 1", page.ExperienceUI.TextRank.Text);
        Assert.Equal("Upgrade: 40 gold", page.UpgradeControl.TextPrimary.Text);

        // 30 gold is below the 40 shown as the cost, so this upgrade is refused; at 50 gold the
        // upgrade goes through and leaves 50 − 40 = 10.
        player.Properties.SetInt(Property.Gold, 30);
        page.OnUpgrade();
        Assert.Equal(1, smithy.GetRankBase());
        player.Properties.SetInt(Property.Gold, 50);
        page.OnUpgrade();
        Assert.Equal(2, smithy.GetRankBase());
        Assert.Equal(10, player.Properties.GetInt(Property.Gold));
        Assert.False(page.UpgradeControl.gameObject.activeSelf);
        // The rank itself changed at once, but the rank label only shows it after a frame.
        Boot.Frames(1);
        Assert.Equal("Rank 2", page.ExperienceUI.TextRank.Text);
    }

    [Fact]
    public void TheInnPagesUpgradeTapUpgradesTheInnWhileTheShrinePageIsHidden()
    {
        Player player = story();
        player.Properties.SetInt(Property.Gold, 100);
        player.MarkDialogRead(building("Inn").Buildable.InteractDialogs[0]);
        managePage(player, building("Inn"));
        // The control's world position is turned into a screen point with the UI camera so that
        // Boot.Tap lands on it.
        Vector3 upgrade = CameraManager.Instance.UICamera.WorldToScreenPoint(TownUI.Instance.InnUI.UpgradeControl.transform.position);

        Boot.Tap(upgrade);
        // Gold drops from 100 to 50 and only the inn gains a rank, so the tap reached the inn
        // page's control alone.
        Assert.Equal(2, building("Inn").GetRankBase());
        Assert.Equal(1, building("Enchantment Shrine").GetRankBase());
        Assert.Equal(50, player.Properties.GetInt(Property.Gold));
    }

    [Fact]
    public void TheInnListsItsRosterAndMarksTheChosenRecruitWithItsDebugButtonOnlyWithCheats()
    {
        Player player = story();
        Inventory roster = player.GetInventoryById(Inventory.Id.FollowerRoster);
        Follower followerPrefab = prefab<Follower>("Guest");
        followerPrefab.TeamPrefab = player.TeamPrefab;
        // The story starts with a guest in the roster.
        Follower ada = (Follower)roster.GetActor(0);
        Follower bo = (Follower)give(followerPrefab, roster);

        player.MarkDialogRead(building("Inn").Buildable.InteractDialogs[0]);
        managePage(player, building("Inn"));
        InnUI inn = TownUI.Instance.InnUI;
        // Three guest slots: the two roster followers, and a third slot that is empty and hidden.
        // With guests present the no-guests text is hidden too, and the debug button stays hidden
        // without cheats.
        Assert.Equal(new[] { ada, bo, null }, inn.GuestUIs.Select(guest => guest.Follower));
        Assert.False(inn.GuestUIs[2].gameObject.activeSelf);
        Assert.False(inn.TextNoGuests.gameObject.activeSelf);
        Assert.False(inn.ButtonDebugReadyNow.gameObject.activeSelf);

        // Choosing a guest sets the player's next recruit and moves the mark to that slot;
        // choosing the current recruit again clears it to Invalid.
        inn.OnSelectGuest2();
        Assert.Equal(bo.Id, player.NextRecruitId);
        Assert.Equal(new[] { false, true }, inn.GuestUIs.Take(2).Select(guest => guest.NextRecruitMark.activeSelf));
        inn.OnSelectGuest1();
        Assert.Equal(ada.Id, player.NextRecruitId);
        inn.OnSelectGuest1();
        Assert.Equal(Actor.IID.Invalid, player.NextRecruitId);

        // The debug button needs both cheats and the debug UI, and ShowPanel is called again so
        // the page is read anew.
        AppServices.Instance.CheatsEnabled = true;
        AppServices.Instance.DebugUIVisible = true;
        inn.ShowPanel(building("Inn"), null, true);
        Assert.True(inn.ButtonDebugReadyNow.gameObject.activeSelf);
    }

    [Fact]
    public void TheGuestChosenAtTheInnJoinsThePartyAsThePlayerTravelsAndArrivesBesideThePlayer()
    {
        // A fresh data folder, so the run starts from no earlier save.
        Boot.NewDataFolder();
        string inn = "tap 424 468\nwait 60\ntap 10 10\nwait 30\ntap 10 10\nwait 60\ntap 640 432\nwait 30\ntap 316 324\nkey Escape\nwait 10\n";
        string log = Boot.LogOf(() => Program.Run(new[] { "story" }, new StringReader(Boot.StoryIntro + inn + "key M\nwait 60\ntap 496 360\nwait 60\ntap 532 230\nwait 400\n")));
        Assert.Contains("Guest Wren, the next recruit", log);
        Player player = Player.GetPlayer(Player.Index.One);
        // The roster is empty and Wren heads the party's followers, so travelling moved the chosen
        // guest out of the roster and into the party.
        Assert.Equal(0, player.GetInventoryById(Inventory.Id.FollowerRoster).ActorCount);
        Actor wren = player.PlayerInventories.Followers.GetActor(0);
        Assert.True(player.Map.Level.IsDungeon);
        Assert.Equal(1, wren.TileDistanceTo(player));
    }

    [Fact]
    public void BackInTownFromADungeonTheCameraStandsWhereTheTownStartsIt()
    {
        Boot.NewDataFolder();
        string trip = "key M\nwait 60\ntap 496 360\nwait 60\ntap 532 230\nwait 400\ntap 640 360\nwait 400\n";
        // The last inn tap uses the same screen point as the inn tap made before any trip, so its
        // dialog appearing shows the camera is back where the town starts it.
        string log = Boot.LogOf(() => Program.Run(new[] { "story" }, new StringReader(Boot.StoryIntro + trip + "tap 424 468\nwait 60\n")));
        Assert.Contains("Entered Crypt Depths", log);
        Assert.Contains("Dialog: Inn: Welcome to town, traveller.", log);
    }

    [Fact]
    public void TheShrineChecksAnItemAgainstItsRankLimitThenEnchantsItForGold()
    {
        Player player = story();
        Actor shrine = building("Enchantment Shrine");
        managePage(player, shrine);
        EnchantmentShrineUI page = GameLogicUI.Instance.EnchantmentShrineUI;
        Assert.Equal("Enchants items up to rank 2.", page.LabelDescription.Text);
        Assert.Equal("Put an item to enchant in the slot.", page.LabelInstructions.Text);

        // Rank 3 is above the shrine's limit of 2, so the page asks for an upgrade and hides the
        // enchant control.
        Equipment sword = (Equipment)give(prefab<Equipment>("Sword"), shrine.GetInventoryById(Inventory.Id.EnchantmentModifierTarget), 3);
        Assert.Equal("Upgrade the shrine to enchant this item.", page.LabelInstructions.Text);
        Assert.False(page.EnchantControl.gameObject.activeSelf);
        player.Properties.SetInt(Property.Gold, 100);
        // The upgrade raises the limit to 4, which lets the rank 3 sword through.
        page.OnUpgrade();
        Assert.Equal("Enchants items up to rank 4.", page.LabelDescription.Text);
        Assert.True(page.EnchantControl.gameObject.activeSelf);
        Assert.Equal("Enchant: 30 gold", page.EnchantControl.TextPrimary.Text);

        // This first enchant leaves the sword as it was. With 35 gold the 30 gold enchant goes
        // through and leaves 5, and an enchanted item can't be enchanted again.
        page.OnEnchant();
        Assert.Null(sword.QualityPrefab);
        player.Properties.SetInt(Property.Gold, 35);
        page.OnEnchant();
        Assert.Equal("Enchanted", sword.QualityPrefab.name);
        Assert.Equal(5, player.Properties.GetInt(Property.Gold));
        Assert.Equal("This item can't be enchanted.", page.LabelInstructions.Text);
    }

    [Fact]
    public void AShrineFoundInTheWorldCountsItsUses()
    {
        Player player = story();
        Actor prefabShrine = prefab<Actor>("Wayside Shrine");
        // A world shrine made from scratch, with one enchant slot, Blessed as its quality and a
        // single use.
        prefabShrine.InventoryPrototypes = new List<InventoryPrototype> { prefab<InventoryPrototype>("Target") };
        prefabShrine.InventoryPrototypes[0].Id = Inventory.Id.EnchantmentModifierTarget;
        prefabShrine.InventoryPrototypes[0].Capacity = 1;
        prefabShrine.gameObject.AddComponent<EnchantmentShrine>().EnchantQualityPrefab = prefab<Quality>("Blessed");
        prefabShrine.gameObject.AddComponent<UseShrine>().NumUses = 1;
        Actor shrine = MapBase.Instance.CreateActor(new ActorSpec(prefabShrine));
        give(prefab<Equipment>("Sword"), shrine.GetInventoryById(Inventory.Id.EnchantmentModifierTarget));
        player.Properties.SetInt(Property.Gold, 10);
        DualWindowUI.Settings settings = new DualWindowUI.Settings();
        settings.AddPage(DualWindowUI.PageId.EnchantmentShrineUI, shrine, null);
        DualWindowUI.Instance.Open(settings);
        EnchantmentShrineUI page = GameLogicUI.Instance.EnchantmentShrineUI;
        // Unlike the town shrine, it has no rank limit and hides the building controls.
        Assert.Equal("Enchants items of any rank.", page.LabelDescription.Text);
        Assert.Equal("1 uses left", page.LabelUsesRemaining.Text);
        Assert.False(page.TransformBuildableControls.gameObject.activeSelf);

        // One enchant takes all 10 gold and the single use, after which the enchant control is
        // hidden.
        page.OnEnchant();
        Assert.Equal(0, player.Properties.GetInt(Property.Gold));
        Assert.Equal("0 uses left", page.LabelUsesRemaining.Text);
        Assert.False(page.EnchantControl.gameObject.activeSelf);
    }

    [Fact]
    public void TheWorldMapShowsAMarkerPerDestinationAndItsTravelScrollsOkTravelsThere()
    {
        Player player = story();
        Boot.Key(KeyCode.M, 60);
        WorldMap worldMap = WorldMap.Instance;
        Assert.True(worldMap.IsOpen);
        MapMarker[] markers = worldMap.MarkerParent.GetComponentsInChildren<MapMarker>();
        // One marker per visible destination, at x = −2 and 2; the positions are compared in child
        // order.
        Assert.Equal(new[] { new Vector3(-2f, 0f, -0.1f), new Vector3(2f, 0f, -0.1f) }, markers.Select(marker => marker.transform.localPosition));

        Boot.Tap(new Vector2(496f, 360f));
        Boot.Frames(60);
        TravelUI travel = TravelUI.Instance;
        Assert.Equal("Crypt Depths", travel.TextDestination.Text);
        Assert.Equal("Travel to Crypt Depths", travel.QuestListingParent.GetComponentInChildren<QuestListing>().TextName.Text);
        // The travel scroll restricts the UI to itself: the feedback button beside it is dead.
        Boot.Tap(new Vector2(1180f, 677f));
        Assert.False(BugUI.Instance.gameObject.activeSelf);

        // The first marker's destination is looked up before travel so that the log and the new
        // map can be checked against it.
        Level destination = Game.Instance.GetLevelById(markers[0].GetDestination());
        string log = Boot.LogOf(() =>
        {
            // The frames run inside LogOf so the travel message is captured.
            Boot.Tap(new Vector2(532f, 230f));
            Boot.Frames(400);
        });
        Assert.Contains("Travelling to level: " + destination, log);
        Assert.Same(destination, MapBase.Instance.Level);
        Assert.True(player.IsInWorld());
        // The dungeon's camera size, and the build camera the trip switched on is off again.
        Assert.Equal(5f, CameraManager.Instance.MainCamera.orthographicSize);
        Assert.False(CameraManager.Instance.BuildCamera.enabled);
        // The permit is the quest of the destination's level chain, and it is still open on
        // arrival.
        Quest permit = player.Quests.GetQuest(destination.LevelChain.QuestId);
        Assert.False(permit.IsComplete);
        // The permit is used up once the player acts there.
        player.Quests.SendEvent(new Quest.Event(Quest.Event.Id.PlayerSkillCompleted, player));
        Assert.True(permit.IsComplete);
        // The dungeon takes input again: its Map key opens the full map.
        Boot.Key(KeyCode.M, 60);
        Assert.True(DungeonUI.Instance.FullMap.IsOpen);
    }

    [Fact]
    public void TheStoryGemTellsItsGoalCompleteReadyOrHowFarItHasCome()
    {
        story();
        StoryState goal = prefab<StoryState>("HarbourCleared");
        ProgressGemTooltip gem = new GameObject("Gem").AddComponent<ProgressGemTooltip>();
        gem.StoryProgress = gem.gameObject.AddComponent<StoryProgress>();
        gem.StoryProgress.LocQuestCompleted = BootScene.NewText("Goal", s_prefabs, "Clear the harbour");
        gem.StoryProgress.Glyph = new GameObject("Glyph").AddComponent<PackedSpriteEx>();
        // Three goal states, the first already reached by the new story, so progress starts at 1 /
        // 3, shown as 33%.
        gem.StoryProgress.GoalStates = new List<StoryState> { TownManager.Instance.StoryStateTownIntroAvailablePrefab, goal, prefab<StoryState>("HarbourRebuilt") };
        gem.StoryProgress.Glyph.gameObject.SetActive(false);

        Func<string[]> lines = () =>
        {
            // Shows the tooltip, reads every line of the last Tooltip under the manager, then
            // hides it again, so each call sees the state at that moment.
            gem.ShowTooltip();
            Tooltip tooltip = TooltipManager.Instance.GetComponentsInChildren<Tooltip>().Last();
            string[] texts = Enumerable.Range(0, tooltip.NumLines).Select(i => tooltip.GetLine(i).Text.Text).ToArray();
            gem.HideTooltip();
            return texts;
        };
        Assert.Equal(new[] { "Clear the harbour", "33%" }, lines());
        Storyline.Instance.DebugAdvanceDirectlyToState(goal, Player.GetPlayer(Player.Index.One));
        // With the second goal reached it is 2 / 3, shown as 66%, so the percentage is cut down,
        // not rounded to 67.
        Assert.Equal(new[] { "Clear the harbour", "66%" }, lines());
        gem.StoryProgress.GoalStates.RemoveAt(2);
        // With the third goal removed every goal is reached. The text reads Ready while the glyph
        // is inactive, and Complete once the glyph is active, even with an unreached goal added
        // back.
        Assert.Equal(new[] { "Clear the harbour", "Ready" }, lines());
        gem.StoryProgress.Glyph.gameObject.SetActive(true);
        gem.StoryProgress.GoalStates.Add(prefab<StoryState>("HarbourRebuilt"));
        Assert.Equal(new[] { "Clear the harbour", "Complete" }, lines());
    }

    [Fact]
    public void APlayersSaveKeepsItsNextRecruitAndItsOpenQuests()
    {
        Player player = story();
        player.SetNextRecruit((Follower)player.GetInventoryById(Inventory.Id.FollowerRoster).GetActor(0));
        TravelGate gate = MapBase.Instance.TownTravelGate;
        // The permit is the quest the gate offers for the first level chain that has one, and it
        // is accepted into the player's quests before saving.
        Quest permit = Game.Instance.LevelChains.EnumerateLevelChains().Select(chain => gate.Quests.GetQuest(chain.QuestId)).First(quest => quest != null);
        Assert.True(permit.Accept(player.Quests));

        var stream = new MemoryStream();
        Assert.True(Player.TransferPlayerToFromArchive(new GameArchive(null, Game.Instance, Archive.Mode.Write, stream, ArchiveComponentStore.Instance), ref player));
        Player copy = null;
        // AssignNewActorIds gives the loaded actors new ids, so the copy's next recruit differs
        // from the original's but still points at the copy's first roster follower.
        Assert.True(Player.TransferPlayerToFromArchive(new GameArchive(null, Game.Instance, Archive.Mode.Read, new MemoryStream(stream.ToArray()), ArchiveComponentStore.Instance, null, Archive.Flag.AssignNewActorIds), ref copy));
        Assert.Equal(copy.GetInventoryById(Inventory.Id.FollowerRoster).GetActor(0).Id, copy.NextRecruitId);
        Assert.NotEqual(player.NextRecruitId, copy.NextRecruitId);
        Quest loaded = copy.Quests.GetQuest(permit.Id);
        Assert.Same(permit.Prototype, loaded.Prototype);
        Assert.Equal(permit.GetTargetName(), loaded.GetTargetName());
        // The loaded permit keeps its prototype, its target and its External flag, and it is still
        // open.
        Assert.True(loaded.External);
        Assert.False(loaded.IsComplete);
        // The loaded permit is used up once the player acts, as the saved one would be.
        copy.Quests.SendEvent(new Quest.Event(Quest.Event.Id.PlayerSkillCompleted, copy));
        Assert.True(loaded.IsComplete);
        copy.Destroy();
    }
}
