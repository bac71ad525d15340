/*
 * Starts gauntlet runs and checks what they make. A new run enters the first chain with a
 * populated map, and continuing a save restores that map exactly. Monsters take a quality from the
 * combat set. Later chains follow the player's rank with a boss at a set interval. The first
 * dungeon brings the feedback reminder, the low-health tip and the level's music.
 */
using System.Collections.Generic;
using System.IO;
using AssemblyCSharp;
using System.Linq;
using UnityEngine;
using Xunit;

public class GauntletTests
{
    static LevelChain currentChain()
    {
        // The chain comes from whatever level the current map holds, so it must be read after a
        // map is loaded.
        return MapBase.Instance.Level.LevelChain;
    }

    [Fact]
    public void ANewGauntletEntersTheFirstChainAndContinueReturnsToIt()
    {
        Boot.NewDataFolder();
        // A single five-frame wait is the whole script, and the run's exit code must be 0.
        Assert.Equal(0, Program.Run(new[] { "gauntlet" }, new StringReader("wait 5\n")));
        Assert.True(Game.IsPlaying);
        LevelChain chain = currentChain();
        Assert.Equal(1, MapBase.Instance.Level.Rank);
        Assert.Equal(0, MapBase.Instance.Level.LevelChainIndex);
        Assert.Equal("Crypt", chain.LocationThemePrefab.name);
        Player player = Player.GetPlayer(Player.Index.One);
        Assert.Equal(((Map)MapBase.Instance).GeneratorStartCoord, player.Coord);
        Assert.True(player.Cell.IsFloor);
        List<Actor> enemies = MapBase.Instance.Actors.FindAll(actor => actor is Agent);
        Assert.Equal(6, enemies.Count);
        Assert.All(enemies, enemy => Assert.Contains(enemy.ParentPrefab, chain.LocationThemePrefab.EnemyPrefabs));
        Assert.All(enemies, enemy => Assert.True(enemy.Properties.GetFloat(Property.Health) > 0f));
        // This snapshot of each monster's id, coordinate and quality name is compared as one
        // string after the continue.
        string places = string.Join(";", enemies.Select(enemy => enemy.Id + "@" + enemy.Coord + " " + enemy.QualityPrefab.name));
        string chainName = chain.DisplayName.Translate();
        Actor.IID playerId = player.Id;
        MapCoord coord = player.Coord;
        int floor = ((Map)MapBase.Instance).GetCellCount(Cell.Kind.Floor);

        // The new game left exactly one save, which "continue 0" then loads.
        Assert.Single(Directory.GetFiles(SaveGame.GetSaveGameFolder()));
        // Resetting the player loop lets Program.Run start again from nothing.
        PlayerLoop.Reset();
        Assert.Equal(0, Program.Run(new[] { "continue", "0" }, new StringReader("")));
        Assert.Equal(chainName, currentChain().DisplayName.Translate());
        Assert.Equal(playerId, Player.GetPlayer(Player.Index.One).Id);
        Assert.Equal(coord, Player.GetPlayer(Player.Index.One).Coord);
        Assert.Equal(floor, ((Map)MapBase.Instance).GetCellCount(Cell.Kind.Floor));
        // The same monsters, ids and qualities and all, stand where they stood.
        Assert.Equal(places, string.Join(";", MapBase.Instance.Actors.FindAll(actor => actor is Agent).Select(enemy => enemy.Id + "@" + enemy.Coord + " " + enemy.QualityPrefab.name)));
        PlayerLoop.Reset();
        // Index 7 names no existing save, and the run ends with exit code 1.
        Assert.Equal(1, Program.Run(new[] { "continue", "7" }, new StringReader("")));
    }

    [Fact]
    public void MonstersPeopledOntoANewMapTakeAQualityOfTheSetWithItsSizeHealthAndAffix()
    {
        Boot.Scene();
        List<Quality> qualities = CombatManager.Instance.AllCombatQualities.Set;
        // The champion is taken before the removal below shifts it to index 0.
        CombatQuality champion = (CombatQuality)qualities[1];
        // Only the champion is left to pick.
        qualities.RemoveAt(0);
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        int enemies = 0;
        foreach (Actor enemy in MapBase.Instance.Actors)
        {
            if (!(enemy is Agent))
                continue;
            enemies++;
            Assert.Same(champion, enemy.QualityPrefab);
            Assert.Equal(champion.ActorScale, enemy.Trans.localScale.y);
            // The expected maximum multiplies the quality's multiplier, the monster's own combat
            // multiplier and the rank-1 health. Health starts full at that value.
            Assert.Equal(champion.HealthMaxMultiplier * enemy.Combat.HealthMaxMultiplier * ProgressionManager.Instance.CalculateHealthByRank(1), enemy.Properties.GetFloat(Property.HealthMax));
            Assert.Equal(enemy.Properties.GetFloat(Property.HealthMax), enemy.Properties.GetFloat(Property.Health));
            // The champion's one affix, from the host's one group.
            Assert.Equal(0.5f, enemy.Properties.GetFloat(Property.DefenseBonusOfRank));
        }
        Assert.Equal(6, enemies);
    }

    [Fact]
    public void NextChainsTakeThePlayersRankPlusTheAdvantageWithABossEveryThirdCountedAfreshInANewRun()
    {
        Boot.Scene();
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        Player player = Player.GetPlayer(Player.Index.One);
        // The next chain's root rank is expected to equal this rank base.
        player.Properties.SetInt(Property.RankBase, 4);
        GauntletManager gauntlet = GauntletManager.Instance;
        // Counting the chain from NewGame, the second and third chains make three standard chains,
        // so the fourth is the boss chain.
        gauntlet.NumLocationsBetweenBosses = 3;

        LevelChain second = gauntlet.CreateNextLevelChain(player);
        Assert.Equal(4, second.RootLevel.Rank);
        Assert.Contains(second.LevelChainPrefab, gauntlet.LevelChainPrefabs);

        LevelChain third = gauntlet.CreateNextLevelChain(player);
        Assert.Contains(third.LevelChainPrefab, gauntlet.LevelChainPrefabs);
        // Three standard chains so far, so the next is the boss chain.
        LevelChain boss = gauntlet.CreateNextLevelChain(player);
        Assert.Contains(boss.LevelChainPrefab, gauntlet.BossLevelChainPrefabs);
        // Exactly three chains of standard prefabs exist after the boss chain is made.
        Assert.Equal(3, Game.Instance.LevelChains.EnumerateLevelChains().Count(c => gauntlet.LevelChainPrefabs.Contains(c.LevelChainPrefab)));

        // With a boss every second chain, a new run's first next chain is a standard one.
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        gauntlet.NumLocationsBetweenBosses = 2;
        // A new run starts the count again, so even with a boss every second chain, the first next
        // chain is standard.
        Assert.Contains(gauntlet.CreateNextLevelChain(Player.GetPlayer(Player.Index.One)).LevelChainPrefab, gauntlet.LevelChainPrefabs);

        // A first chain that makes no level stops the new run, its error told.
        gauntlet.LevelChainPrefabs[0].LevelSpecs.Clear();
        Assert.Contains("has no root level for new gauntlet", Boot.LogOf(() => Game.Instance.NewGame(GameSettings.Mode.Gauntlet)));
    }

    [Fact]
    public void TheDungeonRemindsOfFeedbackOnFirstPlayTipsAtLowHealthAndPlaysTheLevelsMusic()
    {
        Boot.Scene();
        AppServices.Instance.FeedbackReminderEnabled = true;
        // With a count of 1, the first dungeon chain entered is enough for the reminder.
        AppServices.Instance.FeedbackReminderEveryDungeonCount = 1;
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        Assert.Equal(1, GameStats.Instance.DungeonLevelChainsEntered);
        Assert.Equal("Found a bug or have an idea? Tell us.", Object.FindObjectOfType<MessageBox>().Text.Text);
        Player player = Player.GetPlayer(Player.Index.One);
        Item potion = new GameObject("Potion").AddComponent<Item>();
        // A potion that heals fully is placed in the shortcut bar, and the bar is bound to the
        // shortcuts.
        potion.gameObject.AddComponent<Consumable>().HealFully = true;
        Inventory shortcuts = player.GetInventoryById(Inventory.Id.Shortcut);
        shortcuts.Add(player.Map.CreateActor(new ActorSpec(potion)), -1, true);
        // The shortcut bar shows the shortcuts.
        new GameObject("Shortcuts").AddComponent<ShortcutGrid>().Bind(shortcuts);

        player.Properties.SetFloat(Property.Health, 11f);
        Assert.False(Tutorial.Instance.IsTaskCurrentOrQueued(Tutorial.Id.DungeonHeal));
        // The tip is not queued at 11 health but is queued at 10.
        player.Properties.SetFloat(Property.Health, 10f);
        Assert.True(Tutorial.Instance.IsTaskCurrentOrQueued(Tutorial.Id.DungeonHeal));

        // The level's music came on as the map was entered.
        Boot.Frames(120);
        Assert.True(MusicManager.Instance.IsPlaying());
        Assert.Same(MapBase.Instance.Level.MusicPrefab, MusicManager.Instance.GetComponent<AudioSource>().clip);
    }
}
