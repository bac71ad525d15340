/*
 * Covers the dungeon's map and scroll UI: the full map, the minimap markers, a standalone vertical
 * scroll and camera fades. Each test starts from Boot.Scene, mostly through start(), which pushes
 * a TestListener onto the input stack before any UI opens. A UI that takes input sits above that
 * listener, so the listener's Seen count shows whether taps got through. The assertions show that
 * each tap reaching the listener adds two entries to Seen. Timing is driven by Boot.Frames and
 * Boot.Key, and the checks sample states partway through and at the end.
 */
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class WorldMapTests
{
    /// <summary>
    /// Counts what reaches it and passes everything on.
    /// </summary>
    class RecordingScroll : VerticalScroll
    {
        /// <summary>
        /// Records the order in which the two close callbacks run, before passing each on to the
        /// base scroll.
        /// </summary>
        public List<string> Calls = new List<string>();

        protected override void onScrollHidden(float alpha, IFadable fadable, object callbackParam)
        {
            Calls.Add("hidden");
            base.onScrollHidden(alpha, fadable, callbackParam);
        }

        protected override void onBackgroundClosed(Tween tween, object param)
        {
            Calls.Add("closed");
            base.onBackgroundClosed(tween, param);
        }
    }

    /// <summary>
    /// The first level of a new gauntlet, with a listener under whatever the test opens.
    /// </summary>
    static TestListener start()
    {
        Boot.Scene();
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        TestListener listener = new TestListener();
        // Anything pushed later sits above this listener, so it sees only the input the upper UI
        // lets through.
        InputManager.Instance.PushListener(listener);
        return listener;
    }

    [Fact]
    public void TheMapKeyUnrollsTheFullMapOverTheDungeonAndTakesEveryEventUntilItIsRolledUp()
    {
        TestListener below = start();
        FullMap fullMap = DungeonUI.Instance.FullMap;
        Minimap minimap = DungeonUI.Instance.Minimap;
        // Saved so the test can show the content clip changes once the map has unrolled.
        Rect3D closedClip = fullMap.ContentClippingRectWorld;

        Boot.Key(KeyCode.M, 15);
        Assert.True(fullMap.IsOpen);
        // Fifteen frames in, the map is still fading in and its left roller is at -1.
        Assert.InRange(fullMap.CurrentAlpha, 0.01f, 0.99f);
        Assert.Equal(-1f, fullMap.ScrollLeft.Trans.position.x, 3);
        int seen = below.Seen.Count;
        Boot.Tap();
        // An unchanged count means the half-open map already swallows input.
        Assert.Equal(seen, below.Seen.Count);

        Boot.Frames(30);
        Assert.Equal(1f, fullMap.CurrentAlpha);
        Assert.InRange(fullMap.ScrollLeft.Trans.position.x, -4.99f, -1.01f);
        Boot.Frames(60);
        // When fully open, the rollers sit at -5 and 5, and the background is clipped to the
        // content rectangle.
        Assert.Equal(-5f, fullMap.ScrollLeft.Trans.position.x, 3);
        Assert.Equal(5f, fullMap.ScrollRight.Trans.position.x, 3);
        Assert.True(fullMap.Background.Clipped);
        Assert.Equal(fullMap.ContentClippingRectWorld, fullMap.Background.ClippingRect);
        Assert.NotEqual(closedClip, fullMap.ContentClippingRectWorld);
        // The minimap fades out while the full map covers it.
        Assert.Equal(0f, minimap.FadableGetAlpha());
        Boot.Tap();
        Assert.Equal(seen, below.Seen.Count);

        Boot.Key(KeyCode.M, 100);
        Assert.False(fullMap.IsOpen);
        Assert.False(fullMap.gameObject.activeSelf);
        Assert.Equal(1f, minimap.FadableGetAlpha());
        Boot.Tap();
        // After closing, the minimap is back, and one tap adds two entries below.
        Assert.Equal(seen + 2, below.Seen.Count);
    }

    [Fact]
    public void AScrollTurnedBackMidwayLeavesInputOnAndTheStackAsItWas()
    {
        TestListener below = start();
        DungeonUI dungeonUI = DungeonUI.Instance;

        // The second toggle comes 40 frames in, while the map is still opening, so it turns the
        // scroll back.
        dungeonUI.FullMapToggle();
        Boot.Frames(40);
        dungeonUI.FullMapToggle();
        Boot.Frames(150);
        Assert.False(dungeonUI.FullMap.gameObject.activeSelf);
        Boot.Tap();
        // Two entries from one tap show the map popped its listener, even though it never finished
        // opening.
        Assert.Equal(2, below.Seen.Count);

        // Open fully, start closing, reopen midway, then close with Escape. The map must end up
        // open before Escape and hidden after it.
        dungeonUI.FullMapToggle();
        Boot.Frames(100);
        dungeonUI.FullMapToggle();
        Boot.Frames(40);
        dungeonUI.FullMapToggle();
        Boot.Frames(100);
        Assert.True(dungeonUI.FullMap.IsOpen);
        Boot.Key(KeyCode.Escape, 150);
        Assert.False(dungeonUI.FullMap.gameObject.activeSelf);
        Boot.Tap();
        Assert.Equal(4, below.Seen.Count);
    }

    [Fact]
    public void MinimapMarkersComeMoveFadeAndGoWithTheirActors()
    {
        start();
        Player player = Player.GetPlayer(Player.Index.One);
        Minimap minimap = DungeonUI.Instance.Minimap;
        Boot.Frames(1);
        MinimapMarker hero = minimap.Markers.GetComponentInChildren<MinimapMarker>();
        // The marker container is offset so that the hero marker sits at the origin, at depth
        // -0.2.
        Assert.True(hero.transform.localPosition + minimap.Markers.transform.localPosition == new Vector3(0f, 0f, -0.2f));

        // South first: a monster south of the player shows below it.
        List<Cell> open = new List<Cell>();
        // Rows run from dy = 1 down to -1, so the first open cell found lies in row Y+1 when that
        // row has one. The assertion below requires that it does.
        for (int dy = 1; dy >= -1; dy--)
            for (int dx = -1; dx <= 1; dx++)
            {
                Cell cell = player.Map.GetCell(player.Coord.X + dx, player.Coord.Y + dy);
                if (cell != null && cell.IsOpen())
                    open.Add(cell);
            }
        Actor monster = player.Map.CreateActorAtCoord<Actor>(new ActorSpec(Game.Instance.GauntletManager.LevelChainPrefabs[0].LocationThemePrefab.EnemyPrefabs[0]), open[0].Coord);
        Boot.Frames(1);
        MinimapMarker[] markers = minimap.Markers.GetComponentsInChildren<MinimapMarker>();
        Assert.Equal(2, markers.Length);
        MinimapMarker marker = markers.Single(m => m != hero);
        // Markers place a cell at (X, -Y, -0.1). For a cell at (4, 6) that gives (4, -6, -0.1), so
        // a larger Y sits lower on screen.
        Assert.True(marker.transform.localPosition == new Vector3(open[0].Coord.X, -open[0].Coord.Y, -0.1f));
        Assert.Equal(player.Coord.Y + 1, open[0].Coord.Y);
        Assert.True(marker.transform.localPosition.y < hero.transform.localPosition.y);
        Assert.Equal(1f, marker.Sprite.FadableGetAlpha());

        // The marker follows the actor within one frame of the move.
        monster.ChangeLocation(open[1], Actor.ChangeLocationFlag.None);
        Boot.Frames(1);
        Assert.True(marker.transform.localPosition == new Vector3(open[1].Coord.X, -open[1].Coord.Y, -0.1f));

        // The scroll notification mode fades markers out over several frames. Going back to
        // Default with true restores them to 1 within a frame.
        Hud.Instance.SetMode(Hud.Mode.ScrollNotification, false);
        Boot.Frames(8);
        Assert.InRange(marker.Sprite.FadableGetAlpha(), 0.01f, 0.99f);
        Boot.Frames(10);
        Assert.Equal(0f, marker.Sprite.FadableGetAlpha());
        Hud.Instance.SetMode(Hud.Mode.Default, true);
        Boot.Frames(1);
        Assert.Equal(1f, marker.Sprite.FadableGetAlpha());

        monster.Destroy();
        Boot.Frames(2);
        // Once the monster is destroyed, only the hero's marker is left.
        Assert.Same(hero, minimap.Markers.GetComponentsInChildren<MinimapMarker>().Single());
    }

    [Fact]
    public void AVerticalScrollUnrollsThenShowsItsContentAndClosesInTheReverseOrder()
    {
        Boot.Scene();
        Transform prefabs = new GameObject("TestPrefabs").transform;
        // The prefab is built under an inactive parent, so its components stay dormant until the
        // instance is made.
        prefabs.gameObject.SetActive(false);
        RecordingScroll prefab = new GameObject("Scroll").AddComponent<RecordingScroll>();
        prefab.transform.SetParent(prefabs, false);
        prefab.transform.localPosition = new Vector3(2f, 1f, -5f);
        prefab.Background = new GameObject("Paper").AddComponent<PackedSpriteEx>();
        prefab.Background.transform.SetParent(prefab.transform, false);
        prefab.Content = new GameObject("Content").transform;
        prefab.Content.SetParent(prefab.transform, false);
        SpriteTextEx text = new GameObject("Text").AddComponent<SpriteTextEx>();
        text.transform.SetParent(prefab.Content, false);
        RecordingScroll scroll = PrefabSystem.InstanceSystem(prefab, new GameObject("UI"));
        // The text is fetched again from the instance, including inactive objects, because the
        // earlier reference points into the prefab.
        text = scroll.GetComponentInChildren<SpriteTextEx>(true);
        TestListener below = new TestListener();
        InputManager.Instance.PushListener(below);

        Assert.True(scroll.Open(new Vector3(640f, 360f, 0f)));
        // A second Open while the scroll is already open returns false.
        Assert.False(scroll.Open(new Vector3(640f, 360f, 0f)));
        Boot.Frames(15);
        Assert.InRange(scroll.Background.Trans.localScale.y, 0.01f, 0.99f);
        // The content stays at alpha 0 while the paper is still unrolling, and fades in only
        // afterwards.
        Assert.Equal(0f, text.FadableGetAlpha());
        Boot.Frames(30);
        // The scroll ends at the prefab's local position, not at the point given to Open.
        Assert.True(scroll.transform.position == new Vector3(2f, 1f, -5f));
        Assert.Equal(1f, text.FadableGetAlpha());
        Boot.Tap();
        Assert.Empty(below.Seen);

        Boot.Key(KeyCode.Escape, 60);
        // Closing runs in reverse: the content hides first, then the background rolls up, and the
        // object is deactivated.
        Assert.Equal(new[] { "hidden", "closed" }, scroll.Calls);
        Assert.False(scroll.gameObject.activeSelf);
        Assert.Equal(0f, scroll.Background.Trans.localScale.y);
        Boot.Tap();
        Assert.Equal(2, below.Seen.Count);
        // After a full close, Open succeeds again.
        Assert.True(scroll.Open(new Vector3(0f, 0f, 0f)));
    }

    [Fact]
    public void CamerasAreFoundByLayerKeptOnWhileReferencedAndFadedToAColour()
    {
        Boot.Scene();
        CameraManager cameras = CameraManager.Instance;
        Camera camera = cameras.GetCameraByLayer(Render.Layer.UI);
        Assert.Same(cameras.UICamera, camera);

        camera.enabled = false;
        // References keep the camera enabled while any remain, even though it was disabled before.
        // Releasing the last one disables it.
        camera.AddRef();
        camera.AddRef();
        camera.ReleaseRef();
        Assert.True(camera.enabled);
        camera.ReleaseRef();
        Assert.False(camera.enabled);

        int calls = 0;
        // The fade puts a child sprite on the camera and takes its colour from clear to black over
        // half a second, then calls back once.
        cameras.FadeTo(camera, Color.clear, Color.black, 0.5f, Tween.Ease.Linear, (faded, param) => calls++, null);
        Boot.Frames(15);
        PackedSpriteEx fade = camera.GetComponentInChildren<PackedSpriteEx>();
        Assert.InRange(fade.Color.a, 0.01f, 0.99f);
        Boot.Frames(20);
        Assert.True(fade.Color == Color.black);
        Assert.Equal(1, calls);
    }
}
