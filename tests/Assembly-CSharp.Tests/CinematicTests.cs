/*
 * Play-mode tests of cinematics: slides shown with fades, narrative typed one character a frame
 * and advanced by taps, with the game hidden and then restored around them. They also cover the
 * game-over flow after the player dies, both in play and when continuing a saved game. Cinematics
 * are built in code under s_prefabs, which Boot.Gauntlet fills, and the one playing is found as a
 * child of CinematicManager. The tests step with Boot.Frames and Boot.Tap and check fade colors,
 * camera switches, typed text and when OnComplete fires, so their frame counts follow the timing
 * of the code under test.
 */
using System.Collections.Generic;
using System.IO;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class CinematicTests
{
    static Transform s_prefabs;

    /// <summary>
    /// A slide for each list of lines; a null list is a dialog with no lines.
    /// </summary>
    static Cinematic cinematic(params string[][] slideLines)
    {
        Cinematic cinematic = new GameObject("Cinematic").AddComponent<Cinematic>();
        cinematic.transform.SetParent(s_prefabs, false);
        cinematic.TextNarrative = new GameObject("Narrative").AddComponent<SpriteTextEx>();
        cinematic.TextNarrative.transform.SetParent(cinematic.transform, false);
        cinematic.Slides = new List<Slide>();
        foreach (string[] lines in slideLines)
        {
            Slide slide = new GameObject("Slide").AddComponent<Slide>();
            slide.transform.SetParent(cinematic.transform, false);
            slide.Image = slide.gameObject.AddComponent<PackedSpriteEx>();
            slide.DialogPrototype = slide.gameObject.AddComponent<DialogPrototype>();
            if (lines != null)
            {
                foreach (string line in lines)
                    slide.DialogPrototype.Lines.Add(BootScene.NewText("Line", slide.transform, line));
            }
            cinematic.Slides.Add(slide);
        }
        return cinematic;
    }

    /// <summary>
    /// Finds the running instance, not the prefab given in Settings; Unity returns null when no
    /// cinematic is playing.
    /// </summary>
    static Cinematic playing()
    {
        return CinematicManager.Instance.GetComponentInChildren<Cinematic>();
    }

    [Fact]
    public void ACinematicHidesTheGameShowsEachSlideTypesItsLinesOnInputThenRestoresTheGameAndCallsBack()
    {
        Boot.Gauntlet(out s_prefabs);
        CameraManager cameras = CameraManager.Instance;
        IFadable minimap = Hud.Instance.MinimapParent.GetChild(0).GetComponent<IFadable>();
        // 300 characters, so the line is still typing when tapped and the tap shows it whole.
        string longLine = new string('x', 300);
        Cinematic completed = null;
        // Play returns true when it starts; a second Play while one runs is refused, even with the
        // running instance as its prefab.
        Assert.True(CinematicManager.Instance.Play(new Cinematic.Settings { Prefab = cinematic(new[] { "The war began.", longLine }, new[] { "It ended." }), OnComplete = (c, p) => completed = c }));
        Cinematic running = playing();
        Assert.False(CinematicManager.Instance.Play(new Cinematic.Settings { Prefab = running }));

        Boot.Frames(60);
        // After 60 frames the screen is black, the cinematic camera has replaced the main camera,
        // the minimap is faded out, and the slides are on the Cinematic layer.
        Assert.Equal(Color.black, cameras.UIPostCamera.GetComponentInChildren<PackedSpriteEx>().Color);
        Assert.False(cameras.MainCamera.enabled);
        Assert.True(cameras.CinematicCamera.enabled);
        Assert.Equal(0f, minimap.FadableGetAlpha());
        Assert.Equal((int)Render.Layer.Cinematic, running.Slides[0].gameObject.layer);

        // The fade in and the slide's image fade, 2.1 s, then one character a frame.
        Boot.Frames(126 + 6);
        Assert.Equal(Color.clear, cameras.UIPostCamera.GetComponentInChildren<PackedSpriteEx>().Color);
        Assert.Equal(1f, running.Slides[0].Image.FadableGetAlpha());
        Assert.Equal("The war", running.TextNarrative.Text);
        // Ten more frames finish the 14-character line and bring up the continue prompt.
        Boot.Frames(10);
        Assert.Equal("The war began.", running.TextNarrative.Text);
        Assert.True(CinematicManager.Instance.TextContinue.gameObject.activeSelf);

        // The next line starts typing; a tap shows it whole, and the next tap moves to the next slide.
        Boot.Tap();
        Assert.Equal("", running.TextNarrative.Text);
        Boot.Tap();
        Assert.Equal(longLine, running.TextNarrative.Text);
        Boot.Tap();
        // Tapping at the end of the slide's last line moves on: after the frames, slide 0 is
        // inactive and the next slide's 9-character line has typed.
        Boot.Frames(67 + 10);
        Assert.False(running.Slides[0].gameObject.activeSelf);
        Assert.Equal("It ended.", running.TextNarrative.Text);

        // The last slide's fade out, then the fade to black and back.
        Boot.Tap();
        Boot.Frames(66 + 60);
        // OnComplete does not fire while the screen is still black, only after the fade back.
        Assert.Null(completed);
        Assert.Equal(Color.black, cameras.UIPostCamera.GetComponentInChildren<PackedSpriteEx>().Color);
        Boot.Frames(60);
        Assert.Same(running, completed);
        // The instance has been destroyed; a destroyed Unity object equals null only through its
        // == operator, hence this form rather than Assert.Null.
        Assert.True(running == null);
        Assert.True(cameras.MainCamera.enabled);
        Assert.False(cameras.CinematicCamera.enabled);
        Assert.Equal(1f, minimap.FadableGetAlpha());
    }

    [Fact]
    public void AGameOverCinematicOpensTheGameOverScreenAfterItsSlidesAndStopsWhenItCloses()
    {
        Player player = Boot.Gauntlet(out s_prefabs);
        Game.Instance.InductIntoHallOfFame(player, null);
        Cinematic prefab = cinematic(new string[][] { null });
        prefab.Slides[0].DialogPrototype.Lines = null;
        // ShowGameOverAtEnd opens the game-over screen once the last slide is gone, ahead of
        // OnComplete.
        prefab.ShowGameOverAtEnd = true;
        bool completed = false;
        CinematicManager.Instance.Play(new Cinematic.Settings { Prefab = prefab, OnComplete = (c, p) => completed = true });

        // A slide whose dialog has no line list waits for input like any other.
        Boot.Frames(60 + 60 + 67 + 2);
        Assert.True(CinematicManager.Instance.TextContinue.gameObject.activeSelf);
        GameOverUI gameOver = GameOverUI.Instance;
        Assert.False(gameOver.gameObject.activeSelf);
        Boot.Tap();
        Boot.Frames(67);
        Assert.True(gameOver.gameObject.activeSelf);
        Assert.Equal(player.TranslateDisplayName(), gameOver.TextPlayerName.Text);

        // 300 idle frames leave the screen up and OnComplete unfired; only a tap closes it, and
        // completion follows after the frames that come next.
        Boot.Frames(300);
        Assert.False(completed);
        Boot.Tap();
        Assert.False(gameOver.gameObject.activeSelf);
        Boot.Frames(120);
        Assert.True(completed);
    }

    [Fact]
    public void ACinematicPlayerPlaysItsCinematicWithMusicAndQuitsToTheTitleWhenItEnds()
    {
        Player player = Boot.Gauntlet(out s_prefabs);
        // The CinematicPlayer starts by itself once added, with no Play call from the test.
        CinematicPlayer cinematicPlayer = new GameObject("CinematicPlayer").AddComponent<CinematicPlayer>();
        cinematicPlayer.CinematicPrefab = cinematic();
        cinematicPlayer.MusicPrefab = new AudioClip { name = "Theme", length = 100f };
        // The dungeon's track fades out over the music manager's second first.
        Boot.Frames(62);
        AudioSource music = MusicManager.Instance.GetComponent<AudioSource>();
        Assert.Same(cinematicPlayer.MusicPrefab, music.clip);
        Assert.True(music.isPlaying);
        Assert.NotNull(playing());

        Boot.Frames(240);
        // When the cinematic ends, play stops and the player object is destroyed, as Unity's ==
        // null shows.
        Assert.Null(playing());
        Assert.False(Game.IsPlaying);
        Assert.True(player == null);
    }

    /// <summary>
    /// First living actor in the current map that is hostile to the player, or null if there is
    /// none.
    /// </summary>
    static Actor foe(Player player)
    {
        foreach (Actor actor in MapBase.Instance.Actors)
            if (actor.IsAlive() && actor.IsHostileTo(player, true))
                return actor;
        return null;
    }

    [Fact]
    public void ThePlayersDeathInPlayGoesThroughTheDeathDialogAndTheGameOverScreenToTheTitleWithTheMapGone()
    {
        Player player = Boot.Gauntlet(out s_prefabs);
        Assert.False(CinematicManager.Instance.TextContinue.gameObject.activeSelf);
        Actor killer = foe(player);
        string killerName = killer.TranslateDisplayName();
        // The kill logs the death dialog, but the game keeps playing until the dialog is
        // dismissed.
        Assert.Contains("Dialog: You have fallen.", Boot.LogOf(() => player.Kill(killer, Combat.ChangeHealthFlags.None)));
        Assert.True(Game.IsPlaying);

        // Dismissed, the game is saved as it ended and the game-over scene replaces the map's.
        Boot.Tap();
        Assert.False(Game.IsPlaying);
        Assert.True(MapBase.Instance == null);
        // The dismissal saved the game to slot 0's file in the save folder.
        Assert.True(File.Exists(Path.Combine(SaveGame.GetSaveGameFolder(), SaveGame.GetSaveGameFilename(0))));
        // Found now so that its destruction can be checked at the end.
        CinematicPlayer gameOverScene = Object.FindObjectOfType<CinematicPlayer>();
        // Taps with waits between them carry the scene through to the game-over screen, which
        // names the killer.
        Boot.Frames(200);
        Boot.Tap();
        Boot.Frames(100);
        Boot.Tap();
        Boot.Frames(100);
        GameOverUI gameOver = GameOverUI.Instance;
        Assert.True(gameOver.gameObject.activeSelf);
        Assert.Equal(killerName, gameOver.TextKillerName.Text);

        // The last tap closes the game-over screen; 200 frames later the scene, the game logic
        // manager and the player are all destroyed.
        Boot.Tap();
        Boot.Frames(200);
        Assert.True(gameOverScene == null);
        Assert.True(GameLogicManager.Instance == null);
        Assert.True(player == null);
    }

    [Fact]
    public void APanelOpenedAsTheDeathDialogWaitsLeavesWithTheMapAndItsTipsWithThePlay()
    {
        Player player = Boot.Gauntlet(out s_prefabs);
        player.Kill(foe(player), Combat.ChangeHealthFlags.None);
        Boot.Key(KeyCode.I, 1);
        Boot.Tap();
        // Once play has ended, the AvatarStats task is neither current nor queued, and Escape
        // finds no window to log closing.
        Assert.False(Tutorial.Instance.IsTaskCurrentOrQueued(Tutorial.Id.AvatarStats));
        Assert.DoesNotContain("Closed the dual window", Boot.LogOf(() => Boot.Key(KeyCode.Escape, 1)));
    }

    [Fact]
    public void AContinuedGameOfADeadPlayerShowsTheDeathDialogThenTheGameOverScreen()
    {
        Boot.NewDataFolder();
        // Program.Run takes command-line arguments and a script reader; with an empty script,
        // "gauntlet" starts a game and returns 0.
        Assert.Equal(0, Program.Run(new[] { "gauntlet" }, new StringReader("")));
        Player player = Player.GetPlayer(Player.Index.One);
        Actor killer = foe(player);
        string killerName = killer.TranslateDisplayName();
        player.Kill(killer, Combat.ChangeHealthFlags.None);
        // Saving right after the death stores a dead player.
        Assert.True(Game.Instance.Save());

        PlayerLoop.Reset();
        // Continuing slot 0 with a script that waits and taps in the same rhythm as the in-play
        // test takes the game through the death dialog and the scene to the game-over screen.
        Assert.Equal(0, Program.Run(new[] { "continue", "0" }, new StringReader("wait 30\ntap 10 10\nwait 200\ntap 10 10\nwait 100\ntap 10 10\nwait 100\n")));
        Assert.True(GameOverUI.Instance.gameObject.activeSelf);
        Assert.Equal(killerName, GameOverUI.Instance.TextKillerName.Text);
    }
}
