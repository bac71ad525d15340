/*
 * Tests saving and loading whole games to numbered slot files. Game.Save writes slot 0 through a
 * temporary file. SaveGame reads the header summary, checks a stored hash against the game data,
 * then transfers the rest back into Game. Also covers cleanup at boot of files left by interrupted
 * saves, finding the first free slot, and the Zip helpers.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class SaveTests
{
    /// <summary>
    /// A level chain prefab of the given depth, kept in the scene so the boot's component store
    /// records it and its level prototype.
    /// </summary>
    static LevelChain chainPrefab(int depth)
    {
        var holder = new GameObject("TestPrefabs");
        LevelPrototype prototype = new GameObject("Cave").AddComponent<LevelPrototype>();
        prototype.PrefabId = "cave";
        prototype.transform.parent = holder.transform;

        LevelChain chain = new GameObject("Chain").AddComponent<LevelChain>();
        chain.PrefabId = "chain";
        chain.transform.parent = holder.transform;
        chain.DisplayName = new GameObject("Name").AddComponent<LocalizedText>();
        chain.DisplayName.Text = "The Caves";
        // Each spec adds one level to the chain, so depth is the number of levels instanced.
        for (int i = 0; i < depth; i++)
        {
            LevelSpec spec = new GameObject("Spec").AddComponent<LevelSpec>();
            spec.LevelPrototype = prototype;
            spec.transform.parent = chain.transform;
            chain.LevelSpecs.Add(spec);
        }
        return chain;
    }

    static string slotPath(int slot)
    {
        // Full path of a slot's file in the save folder, with no temporary or move extension.
        return Path.Combine(SaveGame.GetSaveGameFolder(), SaveGame.GetSaveGameFilename(slot));
    }

    [Fact]
    public void SavedGameLoadsBackWithItsSummaryAndLevelChains()
    {
        LevelChain prefab = null;
        Boot.Scene(() => prefab = chainPrefab(2));
        Game game = Game.Instance;
        game.Settings.SetGameMode(GameSettings.Mode.Gauntlet);
        game.Settings.SetDifficulty(GameSettings.Difficulty.Hard);
        game.GameStats.EnemiesKilled = 7;
        // The chain is built with root rank 3, which the loaded chain must reproduce.
        LevelChain chain = game.LevelChains.CreateLevelChain(prefab, 3, LevelChain.Source.System, null, Quest.IID.Invalid, null, default(ActorLocation));
        chain.RootLevel.SetVisited();
        MapBase.MapId secondMap = chain.GetLevelByIndex(1).MapId;

        Assert.True(game.Save());
        Assert.True(File.Exists(slotPath(0)));
        // A completed save leaves no temporary file behind.
        Assert.False(File.Exists(slotPath(0) + SaveGame.TempExtension));

        // The live state is changed and the chains destroyed, so every value checked later has to
        // come from the file.
        game.Settings.SetGameMode(GameSettings.Mode.Story);
        game.Settings.SetDifficulty(GameSettings.Difficulty.Normal);
        game.GameStats.EnemiesKilled = 0;
        game.LevelChains.DestroyAllLevelChains(false);

        // Slot -1 with a path, so the slot index is taken from the filename, here 0.
        var saveGame = new SaveGame(-1, slotPath(0), null, false);
        Assert.True(saveGame.LoadSummary());
        Assert.True(saveGame.IsValid);
        Assert.True(saveGame.IsDataIntegrityVerifyed);
        Assert.True(saveGame.IsGauntlet);
        Assert.Equal(SaveGameVersion.CurrentVersion, saveGame.Version);
        Assert.Equal(0, saveGame.SlotIndex);

        Assert.True(saveGame.Transfer(Archive.Mode.Read, game));
        Assert.True(game.Settings.IsGauntlet);
        // Gauntlet on Hard difficulty loads back as perma-death.
        Assert.True(game.Settings.IsPermaDeath);
        Assert.Equal(7, game.GameStats.EnemiesKilled);
        LevelChain loaded = game.LevelChains.EnumerateLevelChains().Single();
        Assert.Equal(2, loaded.NumInstancedLevels);
        Assert.Equal(3, loaded.RootLevel.Rank);
        Assert.True(loaded.RootLevel.HasVisited);
        // Looking up the second level by its saved map id resolves to the loaded level object.
        Assert.Same(loaded.GetLevelByIndex(1), game.LevelChains.GetLevel(secondMap));
        Assert.Equal("The Caves", loaded.RootLevel.GetDisplayName());
    }

    [Fact]
    public void ResavingReplacesTheSlotFile()
    {
        Boot.Scene();
        Assert.True(Game.Instance.Save());
        Assert.True(Game.Instance.Save());
        // A second save of slot 0 replaces the first and leaves a single file.
        Assert.Single(Directory.GetFiles(SaveGame.GetSaveGameFolder()));
        Assert.True(File.Exists(slotPath(0)));
    }

    [Fact]
    public void ChangedDataIsFlaggedAndABadHeaderIsRefused()
    {
        Boot.Scene();
        Assert.True(Game.Instance.Save());
        byte[] bytes = File.ReadAllBytes(slotPath(0));

        // The game data starts after the version (2), two positions (16), the hash length (1),
        // the hash (64), the HD flag and the mode (2).
        byte[] changed = (byte[])bytes.Clone();
        // Flips one bit in the first byte of game data, so the header still parses but the hash no
        // longer matches.
        changed[85] ^= 0x40;
        File.WriteAllBytes(slotPath(0), changed);
        var saveGame = new SaveGame(-1, slotPath(0), null, false);
        Assert.False(AppSettings.Instance.IsHD);
        Assert.True(saveGame.LoadSummary());
        Assert.False(saveGame.IsDataIntegrityVerifyed);
        // The test expects IsHD to read true after this summary load.
        Assert.True(AppSettings.Instance.IsHD);

        byte[] badHeader = (byte[])bytes.Clone();
        // Byte 18 is the hash length, and changing it from 64 to 32 makes the summary load fail.
        badHeader[18] = 32;
        File.WriteAllBytes(slotPath(0), badHeader);
        var refused = new SaveGame(-1, slotPath(0), null, false);
        Assert.False(refused.LoadSummary());
        Assert.False(refused.IsValid);
    }

    [Fact]
    public void TemporaryFilesLeftByAnInterruptedSaveAreSweptAtBootAndSlotsAreFound()
    {
        Boot.NewDataFolder();
        File.WriteAllText(slotPath(0), "");
        File.WriteAllText(slotPath(2), "");
        File.WriteAllText(slotPath(3) + SaveGame.TempExtension, "");
        File.WriteAllText(slotPath(4) + SaveGame.MoveExtension, "");
        // Running the program boots it, and boot removes the temporary and move files while
        // keeping the real slots.
        Assert.Equal(0, Program.Run(new string[0], new StringReader("")));
        string[] files = Directory.GetFiles(SaveGame.GetSaveGameFolder());
        System.Array.Sort(files);
        Assert.Equal(new[] { slotPath(0), slotPath(2) }, files);

        // Slot 0 is taken, so a new save with no path gets the first free slot, 1.
        Assert.Equal(1, new SaveGame(-1, null, null, false).SlotIndex);
        // The slot number is still read when a temporary extension follows, and a file that is not
        // a save gives -1.
        Assert.Equal(12, SaveGame.GetSlotFromFilepath("/x/" + SaveGame.GetSaveGameFilename(12) + SaveGame.TempExtension));
        Assert.Equal(-1, SaveGame.GetSlotFromFilepath("/x/notes.txt"));
    }

    [Fact]
    public void FilesAndFoldersAreZipped()
    {
        Boot.Scene();
        string folder = Path.Combine(Application.persistentDataPath, "logs");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "a.txt"), "alpha");

        string fileZip = Path.Combine(Application.persistentDataPath, "file.zip");
        Assert.True(Zip.CompressFile(Path.Combine(folder, "a.txt"), fileZip));
        using (ZipArchive zip = ZipFile.OpenRead(fileZip))
        {
            // A compressed file is stored under its bare name.
            Assert.Equal("a.txt", zip.Entries.Single().FullName);
        }

        // A second compress replaces the archive that is there.
        Assert.True(Zip.CompressFile(Path.Combine(folder, "a.txt"), fileZip));
        string folderZip = Path.Combine(Application.persistentDataPath, "folder.zip");
        Assert.True(Zip.CompressDirectory(folder, folderZip));
        File.WriteAllText(Path.Combine(folder, "a.txt"), "beta");
        // Compressing the folder again replaces the archive, so it holds the rewritten "beta"
        // content.
        Assert.True(Zip.CompressDirectory(folder, folderZip));
        using (ZipArchive zip = ZipFile.OpenRead(folderZip))
        {
            // A folder archive names entries with the folder's own name in front.
            Assert.Equal("logs/a.txt", zip.Entries.Single().FullName);
            Assert.Equal("beta", new StreamReader(zip.Entries.Single().Open()).ReadToEnd());
        }
        // A folder that does not exist makes CompressDirectory return false.
        Assert.False(Zip.CompressDirectory(Path.Combine(folder, "missing"), Path.Combine(Application.persistentDataPath, "none.zip")));
    }
}
