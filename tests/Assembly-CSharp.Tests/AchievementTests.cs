/*
 * These xUnit tests boot a game scene and play out kills, pickups, level-ups and deaths through
 * the game's own calls. They then check the achievements, stats, awards, experience, eulogies,
 * halls of fame and saves that those events leave behind. Most tests start a Gauntlet game through
 * newGame. The Steam test instead sets SteamAppId before booting and uses restart to rebuild the
 * boot scene on the same data folder, which shows what survives into a later run. That variable is
 * process-wide, so the test clears it in finally to keep it from reaching other tests.
 */
using System;
using System.IO;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class AchievementTests
{
    /// <summary>
    /// Boots a fresh scene and starts a Gauntlet game, then returns player one, whom every event in
    /// these tests is credited to.
    /// </summary>
    static Player newGame()
    {
        Boot.Scene();
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        return Player.GetPlayer(Player.Index.One);
    }

    /// <summary>
    /// Single throws when no stat or more than one stat has this id, so a missing or duplicated
    /// stat fails the test instead of reading as zero.
    /// </summary>
    static int stat(AchievementStat.Id id)
    {
        return AchievementManager.Instance.GetComponentsInChildren<AchievementStat>().Single(s => s.StatId == id).IntValue;
    }

    /// <summary>
    /// The array is a snapshot taken before any kill, so the loops that kill these foes iterate
    /// over a fixed set while the map's actors change.
    /// </summary>
    static Actor[] foes(Player player)
    {
        return MapBase.Instance.Actors.Where(actor => actor.IsAlive() && actor.IsHostileTo(player, true)).ToArray();
    }

    /// <summary>
    /// The app starts again on the same data folder, as the next run would.
    /// </summary>
    static void restart()
    {
        PlayerLoop.Reset();
        BootScene.Build();
        PlayerLoop.RunFrame();
    }

    [Fact]
    public void ThePlayerKillingASkeletonPickingUpAnEnchantedItemAndReachingRank2UnlockTheHostsAchievements()
    {
        Player player = newGame();
        AchievementManager achievements = AchievementManager.Instance;
        ActorSpec skeleton = new ActorSpec(Game.Instance.GauntletManagerPrefab.FirstLocationThemePrefab.EnemyPrefabs[0]);
        // The skeleton is also made the greedling prefab, so the kill credited to the player below
        // also moves GreedlingKilledCount.
        CombatManager.Instance.GreedlingPrefab = skeleton.Prefab;

        // A kill with no killer must leave KillSkeleton locked, and it is not counted: after the
        // player's kill the stat reads 1, not 2.
        MapBase.Instance.CreateActor(skeleton).Kill(null, Combat.ChangeHealthFlags.None);
        Assert.False(achievements.IsUnlocked(Achievement.Id.KillSkeleton));
        MapBase.Instance.CreateActor(skeleton).Kill(player, Combat.ChangeHealthFlags.None);
        Assert.True(achievements.IsUnlocked(Achievement.Id.KillSkeleton));
        Assert.Equal(1, stat(AchievementStat.Id.GreedlingKilledCount));

        // The ring becomes an actor of the player's map before it is made enchanted and put into
        // General1, and that pickup unlocks PickupEnchanted.
        Item item = player.Map.CreateActor(new ActorSpec(new GameObject("Ring").AddComponent<Item>())) as Item;
        item.ChangeQuality(TownData.Enchanted, false);
        player.GetInventoryById(Inventory.Id.General1).Add(item, -1, true);
        Assert.True(achievements.IsUnlocked(Achievement.Id.PickupEnchanted));

        Assert.False(achievements.IsUnlocked(Achievement.Id.ReachRank2));
        // A single level-up takes the player from the starting rank to rank 2.
        player.LevelUp();
        Assert.True(achievements.IsUnlocked(Achievement.Id.ReachRank2));
    }

    [Fact]
    public void UnderSteamTheManagerIsLockedUntilSteamAnswersAndGetsItsUnlocksBackOnTheNextStart()
    {
        // With SteamAppId set, boot yields a SteamAchievementManager, as asserted below, and that
        // manager reads and writes the Steam store file named with this id.
        Environment.SetEnvironmentVariable("SteamAppId", "4242");
        try
        {
            string log = null;
            // The unlock is made inside the boot callback while the manager is still locked, so it
            // is refused with the logged error and Pet stays locked.
            Boot.Scene(() => log = Boot.LogOf(() => AchievementManager.Instance.UnlockAchievement(Achievement.Id.Pet)));
            Assert.Contains("Error: AchivementManager is locked, ignoring unlock of Pet", log);
            Assert.IsType<SteamAchievementManager>(AchievementManager.Instance);
            Assert.False(AchievementManager.Instance.IsUnlocked(Achievement.Id.Pet));

            // By now the manager takes the unlock, and restart shows it was stored where the next
            // run reads it back.
            AchievementManager.Instance.UnlockAchievement(Achievement.Id.Pet);
            restart();
            Assert.True(AchievementManager.Instance.IsUnlocked(Achievement.Id.Pet));

            // A store Steam can't read fails the request; the manager then takes changes again.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "Steam", "UserStats-4242.json"), "{");
            restart();
            Assert.False(AchievementManager.Instance.IsUnlocked(Achievement.Id.Pet));
            AchievementManager.Instance.UnlockAchievement(Achievement.Id.Pet);
            Assert.True(AchievementManager.Instance.IsUnlocked(Achievement.Id.Pet));
        }
        finally
        {
            Environment.SetEnvironmentVariable("SteamAppId", null);
        }
    }

    [Fact]
    public void KillingEveryFoeOfAMapGivesItsAwardOnceUnlessTheLevelKindSwitchesItOffAndItsExperienceRaisesTheRank()
    {
        Player player = newGame();
        // A flat 50 experience per kill at every rank, with no growth per rank, makes the totals
        // below predictable.
        ProgressionManager.Instance.KillExperienceAtRank1 = 50;
        ProgressionManager.Instance.KillExperiencePerRank = 0;
        Level first = MapBase.Instance.Level;
        // With the award switched off for this level, clearing every foe gives neither experience
        // nor the award.
        first.Prototype.AwardEnemiesKilledEnabled = false;
        foreach (Actor foe in foes(player))
            foe.Kill(player, Combat.ChangeHealthFlags.None);
        Assert.Equal(0, player.Properties.GetInt(Property.Experience));
        Assert.False(AwardManager.Instance.IsAwardGiven(AwardManager.AwardId.EnemiesKilled));

        first.Prototype.AwardEnemiesKilledEnabled = true;
        // Passing through levels 1 and 2 makes the third level of the chain the current map, whose
        // foes are killed next.
        Game.Instance.GotoMap(StartLocation.Create(first.LevelChain.GetLevelByIndex(1).MapId));
        Game.Instance.GotoMap(StartLocation.Create(first.LevelChain.GetLevelByIndex(2).MapId));
        foreach (Actor foe in foes(player))
            foe.Kill(player, Combat.ChangeHealthFlags.None);
        // 50 kill experience times 10, times the 3 levels of the chain so far.
        Assert.Equal(1500, player.Properties.GetInt(Property.Experience));
        // Ranks 2, 3 and 4 need 100, 400 and 900 experience, rank 5 1600.
        Assert.Equal(4, player.GetRankBase());
        // Granting the same award a second time adds no experience.
        AwardManager.Instance.GiveAward(AwardManager.AwardId.EnemiesKilled);
        Assert.Equal(1500, player.Properties.GetInt(Property.Experience));
    }

    [Fact]
    public void APlayerKilledWithAPotionOnThemUnlocksItsAchievementAndTheirEulogyIsWritten()
    {
        Player player = newGame();
        Item potion = new GameObject("Potion").AddComponent<Item>();
        // Making this item the healing item prefab is what lets the death count the carried copy
        // as a healing potion.
        LootManager.Instance.HealingItemPrefab = potion;
        player.GetInventoryById(Inventory.Id.General1).Add(player.Map.CreateActor(new ActorSpec(potion)), -1, true);
        Actor killer = foes(player)[0];

        player.Kill(killer, Combat.ChangeHealthFlags.None);
        Assert.True(AchievementManager.Instance.IsUnlocked(Achievement.Id.DieHealthPotion));
        Eulogy eulogy = Game.Instance.LastEulogy;
        Assert.True(eulogy.IsDead);
        Assert.Equal(1, eulogy.HealingPotionCount);
        Assert.Equal(killer.TranslateDisplayName(), eulogy.KillerName);
        // Assert.Same shows that the Normal hall keeps the eulogy object itself, as its only
        // entry.
        Assert.Same(eulogy, Game.Instance.HallsOfFame.Single(h => h.Difficulty == GameSettings.Difficulty.Normal).TopPlayers.Single());
    }

    [Fact]
    public void AHardGauntletsDeathGoesToTheHardHallAndIsSavedPermaDead()
    {
        Boot.NewDataFolder();
        // Runs the program entry point with a hard gauntlet's arguments and an empty standard
        // input on a fresh data folder, and expects exit code 0.
        Assert.Equal(0, Program.Run(new[] { "gauntlet", "hard" }, new StringReader("")));
        Game game = Game.Instance;
        Assert.Equal(GameSettings.Difficulty.Hard, game.Settings.GameDifficulty);
        Player player = Player.GetPlayer(Player.Index.One);
        player.Kill(foes(player)[0], Combat.ChangeHealthFlags.None);
        // Hall 0 is the normal one and hall 1 the hard one, and the hard run's death goes only to
        // the hard hall.
        Assert.Empty(game.HallsOfFame[0].TopPlayers);
        Assert.Single(game.HallsOfFame[1].TopPlayers);

        Assert.True(game.Save());
        // Reads back the file of save slot 0, whose summary must mark the run perma-dead.
        SaveGame saveGame = new SaveGame(-1, Path.Combine(SaveGame.GetSaveGameFolder(), SaveGame.GetSaveGameFilename(0)), null, false);
        Assert.True(saveGame.LoadSummary());
        Assert.True(saveGame.IsPermaDead);
    }

    [Fact]
    public void EachDifficultysHallKeepsItsTopFiveByRankAndLoadsTheirStatsWithoutItems()
    {
        newGame();
        Game game = Game.Instance;
        HallOfFame normal = game.HallsOfFame[0];
        // Of ranks 3, 1, 5, 2, 6, 4 and 1, the hall keeps the top five, 6, 5, 4, 3 and 2, drops
        // both rank 1s and writes one file for each.
        foreach (int rank in new[] { 3, 1, 5, 2, 6, 4, 1 })
        {
            Player hero = (Player)MapBase.Instance.CreateActor(new ActorSpec(game.PlayerPrefab));
            hero.Properties.SetInt(Property.RankBase, rank);
            game.InductIntoHallOfFame(hero, null);
        }
        // After the switch to Hard, the next induction goes to the hard hall and leaves the normal
        // hall at five.
        game.Settings.SetDifficulty(GameSettings.Difficulty.Hard);
        game.InductIntoHallOfFame(Player.GetPlayer(Player.Index.One), null);
        Assert.Equal(new[] { 6, 5, 4, 3, 2 }, normal.TopPlayers.Select(e => e.RankBase));
        string[] files = Directory.GetFiles(normal.GetHallOfFameFolderPath());
        Assert.Equal(5, files.Length);
        Assert.Single(game.HallsOfFame[1].TopPlayers);

        // The record's last field, its item count, now names an item that is not there.
        using (FileStream file = File.OpenWrite(files[0]))
        {
            // Overwrites the record's final four bytes with the int 1 in the machine's byte order.
            file.Seek(-4, SeekOrigin.End);
            file.Write(BitConverter.GetBytes(1), 0, 4);
        }
        Assert.False(new Eulogy(null, null).Load(files[0], true));
        // A fresh hall on the same folder still loads all five in rank order, because the hall
        // reads only stats and so the damaged item count does no harm.
        HallOfFame reloaded = new GameObject("Reloaded").AddComponent<HallOfFame>();
        reloaded.DataFolder = normal.DataFolder;
        reloaded.Load();
        Assert.Equal(new[] { 6, 5, 4, 3, 2 }, reloaded.TopPlayers.Select(e => e.RankBase));
    }
}
