/*
 * Follows the player through dungeon gateways. Using the next-floor gateway leads down the chain
 * and the back gateway returns to the floor left. Using the last floor's exit completes the chain
 * and moves on to a new chain or to the town, depending on the mode. Each generator's map is
 * checked for sound gateways, waypoints and walls. The follower prefab is kept in a static field,
 * filled when the scene is booted, for the test that needs it.
 */
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class GatewayTests
{
    static Follower s_follower;

    /// <summary>
    /// A follower, a prefab the component store finds and the scene loads leave be.
    /// </summary>
    static void followerPrefabs()
    {
        // The list is the component store that Boot.Prefab registers the follower with.
        TestPrefabList list = new GameObject("TestPrefabList").AddComponent<TestPrefabList>();
        Transform prefabs = new GameObject("TestPrefabs").transform;
        // The holder is inactive and kept across scene loads, so the prefab neither runs nor is
        // destroyed when maps change.
        prefabs.gameObject.SetActive(false);
        Object.DontDestroyOnLoad(prefabs);
        s_follower = Boot.Prefab<Follower>("Follower", prefabs, list);
    }

    /// <summary>
    /// The player stands on the gateway leading the way and uses it, as a tap on its cell does.
    /// </summary>
    static void use(Player player, Gateway.Way way)
    {
        MapCoord at = player.Map.GetGatewayCoord(way);
        player.TeleportTo(at);
        // The use is pushed as a tap that blocks and costs one action point, and three frames then
        // let it run.
        player.CommandStack.Push(ActionManager.Instance.NewActionUse(player, at, Interact.Method.Tap, TurnAction.Run.Blocking, TurnAction.ActionPointCost.One));
        Boot.Frames(3);
    }

    [Fact]
    public void TheNextFloorGatewayLeadsToFloorTwoWithTheFollowersDepartedAndItsWayBackToTheSameFloorOnesNextFloorGatewayWithItsMonsterKinds()
    {
        Boot.Scene(followerPrefabs);
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        Player player = Player.GetPlayer(Player.Index.One);
        // The follower is created on the player's own cell and then joined to the followers
        // inventory at location -1.
        Follower follower = (Follower)player.Map.CreateActorAtCoord(new ActorSpec(s_follower), player.Coord);
        Assert.True(follower.ChangeInventoryLocation(new InventoryLocation(player.PlayerInventories.Followers, -1)));
        Level first = player.Map.Level;
        MapCoord wayOn = player.Map.GetGatewayCoord(Gateway.Way.On);
        int floor = player.Map.GetCellCount(Cell.Kind.Floor);
        // This is a copy taken before leaving, so it keeps the floor's kinds even if the list on
        // the map changes.
        List<Actor> kinds = new List<Actor>(player.Map.GeneratorPopulatedEnemyPrefabs);

        // A monster beside the gateway has a bite queued for the turn the player leaves in.
        Map map = player.Map;
        Cell beside = map.FindCellAround(wayOn, 1, Map.FindCellFlag.IsOpen, Map.FindCellBias.Closest);
        ActorSpec monster = new ActorSpec(map.Level.LevelChain.LocationThemePrefab.EnemyPrefabs[0]);
        // Rank 1 keeps the monster on the level the test expects.
        monster.Rank = 1;
        map.CreateActorAtCoord(monster, beside.Coord);
        use(player, Gateway.Way.On);
        // The next level is index 1 of the same chain, and the player arrives on its back gateway.
        Assert.Same(first.LevelChain.GetLevelByIndex(1), player.Map.Level);
        Assert.Equal("Floor 2", player.Map.Level.GetDisplayFloorText());
        Assert.Equal(player.Map.GetGatewayCoord(Gateway.Way.Back), player.Coord);
        // The follower left the party through the gateway.
        Assert.False(follower.InventoryLocation.IsValid());
        // The rest of the turn the floor was left in never ran, and the next is played on floor 2.
        Assert.Equal(100f, player.Properties.GetFloat(Property.Health));
        int turn = ActionManager.Instance.CurrentTurn;
        player.CommandStack.Push(ActionManager.Instance.NewActionPass(player, true, false));
        Boot.Frames(3);
        Assert.Equal(turn + 1, ActionManager.Instance.CurrentTurn);
        // After the pass, a new turn has started on floor 2 with one action point left.
        Assert.Equal(1, player.ActionPointsRemaining);

        use(player, Gateway.Way.Back);
        Assert.Same(first, player.Map.Level);
        // The floor count matches the count taken before leaving, so the same layout is back, not
        // a newly generated one.
        Assert.Equal(floor, player.Map.GetCellCount(Cell.Kind.Floor));
        Assert.Equal(wayOn, player.Coord);
        // The floor gone back to has its kinds, for hallucinations and hatching eggs.
        Assert.NotEmpty(kinds);
        // Comparing with the copy's Distinct shows the returned list holds each kind once, in
        // first-seen order.
        Assert.Equal(kinds.Distinct(), player.Map.GeneratorPopulatedEnemyPrefabs);
    }

    [Fact]
    public void TheLastFloorsExitCompletesItsChainAndGoesOnToANewChainInTheGauntletAndToTheTownInTheStory()
    {
        Boot.Scene();
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        Player player = Player.GetPlayer(Player.Index.One);
        LevelChain chain = player.Map.Level.LevelChain;
        use(player, Gateway.Way.On);
        // Two uses lead from index 0 to the last floor, and a third leaves through its exit.
        use(player, Gateway.Way.On);
        Assert.True(player.Map.Level.IsLastInChain);
        use(player, Gateway.Way.On);
        Assert.True(chain.IsCompleted);
        Assert.NotSame(chain, player.Map.Level.LevelChain);
        Assert.Equal(0, player.Map.Level.LevelChainIndex);
        // The chain started by the new game and the one just entered make two.
        Assert.Equal(2, GameStats.Instance.DungeonLevelChainsEntered);
        Assert.Equal(player.Map.GetGatewayCoord(Gateway.Way.Back), player.Coord);

        Boot.Scene();
        Game.Instance.NewGame(GameSettings.Mode.Story);
        player = Player.GetPlayer(Player.Index.One);
        // The chain is created from the second standard prefab at rank 1 and tied to the player.
        // Depth uses of the next-floor gateway then reach and pass its last floor.
        LevelChain mines = Game.Instance.LevelChains.CreateLevelChain(GauntletManager.Instance.LevelChainPrefabs[1], 1, LevelChain.Source.System, player, Quest.IID.Invalid, null, default(ActorLocation));
        Game.Instance.GotoMap(StartLocation.Create(mines.RootLevel.MapId));
        for (int i = 0; i < mines.Depth; i++)
        {
            use(player, Gateway.Way.On);
        }
        Assert.True(mines.IsCompleted);
        Assert.True(MapBase.Instance.IsTown);
    }

    [Fact]
    public void EachGeneratorsMapHasItsGatewaysOnFloorReachedFromTheStartItsWaypointsAndAPieceOnEveryWall()
    {
        Boot.Scene();
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        GauntletManager gauntlet = GauntletManager.Instance;
        List<string> generators = new List<string>();
        List<int> waypoints = new List<int>();
        foreach (LevelChain prefab in new[] { gauntlet.LevelChainPrefabs[0], gauntlet.LevelChainPrefabs[1], gauntlet.BossLevelChainPrefabs[0] })
        {
            // No player is given, and each chain's root map is generated when it is entered.
            LevelChain chain = Game.Instance.LevelChains.CreateLevelChain(prefab, 1, LevelChain.Source.System, null, Quest.IID.Invalid, null, default(ActorLocation));
            Game.Instance.GotoMap(StartLocation.Create(chain.RootLevel.MapId));
            Map map = Map.Instance;
            generators.Add(map.GetComponent<MapGenerator>().GetType().Name);
            MapCoord entrance = map.GetGatewayCoord(Gateway.Way.Back);
            MapCoord exit = map.GetGatewayCoord(Gateway.Way.On);
            Assert.Equal(map.GeneratorStartCoord, entrance);
            Assert.NotEqual(entrance, exit);
            Assert.True(map.GetCell(exit).IsFloor);
            // Every floor cell counts as reachable from the entrance, as measured by
            // MapTests.reachableFloor.
            Assert.Equal(map.GetCellCount(Cell.Kind.Floor), MapTests.reachableFloor(map, entrance));
            int count = 0;
            foreach (Actor actor in map.Actors)
            {
                // Only actors made from the theme's first waypoint prefab are counted.
                if (actor.ParentPrefab == map.Level.Prototype.ThemePrefab.Waypoints[0])
                {
                    count++;
                }
            }
            waypoints.Add(count);
            for (int y = 0; y < map.Height; y++)
            {
                for (int x = 0; x < map.Width; x++)
                {
                    Cell cell = map.GetCell(x, y);
                    // Every cell that exists is either floor or holds a Wall piece somewhere among
                    // its children.
                    Assert.True(cell == null || cell.IsFloor || cell.GetComponentInChildren<Wall>() != null);
                }
            }
        }
        Assert.Equal(new[] { "CellularAutomataGenerator", "RoomGridGenerator", "DebugDungeonGenerator" }, generators);
        // The small lair has no cell far enough from both gateways for a waypoint.
        Assert.Equal(new[] { 2, 2, 0 }, waypoints);
    }
}
