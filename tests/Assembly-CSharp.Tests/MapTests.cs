/*
 * Builds maps the way a level does, then checks what runs on them: the cave and room generators,
 * pathfinding, the player's reveal, start coordinates, wall piece choice and waypoint placement.
 * Each test boots a fresh scene with a new prefab holder. newMap wires a one-spec level chain,
 * selects its options and initializes a Map, all from one seeded Random, so the seed fixes the
 * result. layout renders a map as a text grid, and reachableFloor counts the floor joined four
 * ways to a start; the tests compare these values.
 */
using System.Collections.Generic;
using System.Reflection;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class MapTests
{
    /// <summary>
    /// Parent of the prefabs made in the current test. It is replaced by every boot and by
    /// Boot.Gauntlet's out argument.
    /// </summary>
    static Transform s_prefabs;

    static T prefab<T>(string name) where T : Component
    {
        return Boot.Prefab<T>(name, s_prefabs);
    }

    /// <summary>
    /// A booted game with an inactive holder for the test's prefabs.
    /// </summary>
    static void boot()
    {
        Boot.Scene();
        s_prefabs = Boot.NewPrefabs();
    }

    /// <summary>
    /// The map of the root level of a one-level chain, its colours chosen as a level does.
    /// </summary>
    static Map newMap(float sizePercent, int seed)
    {
        // The prototype gets a colour set list with a single entry, so the level's colour choice
        // has one option.
        LevelPrototype prototype = prefab<LevelPrototype>("Prototype");
        prototype.ParamSizePercent = sizePercent;
        CellSetColors colors = prefab<CellSetColors>("Colors");
        prototype.CellSetColors = prototype.gameObject.AddComponent<CellSetColorsSet>();
        prototype.CellSetColors.Set = new List<CellSetColors> { colors };

        LevelChain chainPrefab = prefab<LevelChain>("Chain");
        // The spec goes under the chain prefab's transform and into its LevelSpecs list; the
        // chain's first spec is later used for both option selection and map initialization.
        LevelSpec specPrefab = new GameObject("Spec").AddComponent<LevelSpec>();
        specPrefab.transform.SetParent(chainPrefab.transform, false);
        specPrefab.LevelPrototype = prototype;
        chainPrefab.LevelSpecs.Add(specPrefab);

        // Creates a one-level chain from the System source; the map is built for its root level.
        LevelChain chain = Game.Instance.LevelChains.CreateLevelChain(chainPrefab, 1, LevelChain.Source.System, null, Quest.IID.Invalid, null, default(ActorLocation));
        // One Random drives SelectOptions and then Initialize in that order, so both depend on the
        // seed.
        var rand = new System.Random(seed);
        chain.RootLevel.SelectOptions(rand, chain.LevelSpecs[0]);
        Map map = new GameObject("Map").AddComponent<Map>();
        map.Initialize(chain.RootLevel, chain.LevelSpecs[0], rand);
        return map;
    }

    static string layout(Map map)
    {
        var text = new System.Text.StringBuilder();
        for (int y = 0; y < map.Height; y++)
        {
            for (int x = 0; x < map.Width; x++)
            {
                Cell cell = map.GetCell(x, y);
                // Wall is tested before door direction, so a wall cell always shows '#'. A missing
                // cell shows a space and any other cell shows '.'.
                text.Append(cell == null ? ' ' : cell.CellKind == Cell.Kind.Wall ? '#' : cell.DoorDirection != Door.Direction.None ? 'D' : '.');
            }
            text.Append('\n');
        }
        return text.ToString();
    }

    /// <summary>
    /// Floor cells reached from the start, moving four ways.
    /// </summary>
    internal static int reachableFloor(Map map, MapCoord start)
    {
        // Breadth-first flood. seen holds every cell already queued, and Add returning false stops
        // a cell from being queued twice. The start counts even when it is not floor.
        var seen = new HashSet<MapCoord> { start };
        var queue = new Queue<MapCoord>(seen);
        while (queue.Count > 0)
        {
            MapCoord at = queue.Dequeue();
            // Visits the four directions in enum order, North through West.
            for (Map.Direction direction = Map.Direction.North; direction <= Map.Direction.West; direction++)
            {
                MapCoord next = at + Map.DirectionToCoord(direction);
                Cell cell = map.GetCell(next.X, next.Y);
                if (cell != null && cell.IsFloor && seen.Add(next))
                {
                    queue.Enqueue(next);
                }
            }
        }
        return seen.Count;
    }

    static Map cave(int seed, int floorPercent = 40)
    {
        // Size percent 0.6 gives the 60 by 60 map the cave test checks.
        Map map = newMap(0.6f, seed);
        CellularAutomataGenerator generator = new GameObject("Cave").AddComponent<CellularAutomataGenerator>();
        generator.FloorInitialPercent = floorPercent;
        // A pass with default parameters, then a pass of three generations with its own cutoffs.
        generator.Parameters = new List<CellularAutomataGenerator.GenerationParams>
        {
            new CellularAutomataGenerator.GenerationParams(),
            new CellularAutomataGenerator.GenerationParams { R1Cutoff = 5, R2Cutoff = -1, NumGenerations = 3 },
        };
        // Generation uses its own Random with the same seed, separate from the one newMap
        // consumed.
        Assert.True(generator.Generate(map, new System.Random(seed), null));
        return map;
    }

    [Fact]
    public void CaveIsOneFloorAreaInsideWallsAndRepeatsWithItsSeed()
    {
        boot();
        Map map = cave(7);
        Assert.Equal(60, map.Width);
        int floor = map.GetCellCount(Cell.Kind.Floor);
        // More than 400 of the 3600 cells are floor.
        Assert.True(floor > 400);
        Assert.True(map.GetCell(map.GeneratorStartCoord.X, map.GeneratorStartCoord.Y).IsFloor);
        // Every floor cell can be reached from the start, so the cave is one connected area.
        Assert.Equal(floor, reachableFloor(map, map.GeneratorStartCoord));
        // Rows and columns 0 and 59 hold no floor.
        for (int i = 0; i < 60; i++)
        {
            foreach (Cell cell in new[] { map.GetCell(i, 0), map.GetCell(i, 59), map.GetCell(0, i), map.GetCell(59, i) })
            {
                Assert.True(cell == null || !cell.IsFloor);
            }
        }
        // Off-map coordinates give null, which layout and reachableFloor both rely on.
        Assert.Null(map.GetCell(-1, 5));
        // The same seed rebuilds the same layout; seed 8 gives a different one.
        Assert.Equal(layout(map), layout(cave(7)));
        Assert.NotEqual(layout(map), layout(cave(8)));
    }

    [Fact]
    public void FloorInitialPercentSeedsFloorNotWall()
    {
        boot();
        // With seed 3, starting at 70 percent floor ends with more floor than starting at 45.
        Assert.True(cave(3, 70).GetCellCount(Cell.Kind.Floor) > cave(3, 45).GetCellCount(Cell.Kind.Floor));
    }

    static Map rooms(RoomGridGenerator generator, int seed)
    {
        Map map = newMap(1f, seed);
        // Room generation here needs a default cell set on the map.
        map.DefaultCellSet = prefab<CellSet>("CellSet");
        Assert.True(generator.Generate(map, new System.Random(seed), null));
        return map;
    }

    [Fact]
    public void RoomsAreJoinedByCorridorsWithDoorsAndARerunStartsAfresh()
    {
        boot();
        RoomGridGenerator generator = new GameObject("Rooms").AddComponent<RoomGridGenerator>();
        Map map = rooms(generator, 3);
        // m_rooms is private and is read by reflection to count the rooms placed.
        var roomList = (LinkedList<Room>)typeof(RoomGridGenerator).GetField("m_rooms", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(generator);
        Assert.True(roomList.Count > 4);
        int floor = map.GetCellCount(Cell.Kind.Floor);
        Assert.Equal(floor, reachableFloor(map, map.GeneratorStartCoord));
        // At least one corridor meets a room through a door cell.
        Assert.Contains('D', layout(map));

        // Reusing the same generator object must give the same map, so nothing from the first
        // Generate carries over.
        Map again = rooms(generator, 3);
        Assert.Equal(floor, again.GetCellCount(Cell.Kind.Floor));
        Assert.Equal(layout(map), layout(again));
    }

    [Fact]
    public void PathsGoRoundWallsAndFailWhenClosedOff()
    {
        boot();
        Map map = newMap(1f, 1);
        DebugDungeonGenerator generator = new GameObject("Debug").AddComponent<DebugDungeonGenerator>();
        generator.EnemyPrefab = prefab<Actor>("Enemy");
        Assert.True(generator.Generate(map, new System.Random(1), null));
        // A wall at x=4 covering y 1 to 3 stands between the start (2,2) and the goal (6,2).
        for (int y = 1; y <= 3; y++)
        {
            map.AddWall(4, y);
        }
        Actor walker = map.CreateActorAtCoord(new ActorSpec(generator.EnemyPrefab), new MapCoord(2, 2));
        var pathfinder = new Pathfinder(map);
        NavPath path = pathfinder.NewPath();
        // The path includes both endpoints. Each step moves one cell and lands on floor.
        Assert.True(pathfinder.FindPath(walker, new MapCoord(2, 2), new MapCoord(6, 2), path));
        Assert.Equal(new MapCoord(2, 2), path.GetStep(0));
        Assert.Equal(new MapCoord(6, 2), path.GetStep(path.Length - 1));
        for (int i = 1; i < path.Length; i++)
        {
            MapCoord step = path.GetStep(i);
            Assert.Equal(1, (step - path.GetStep(i - 1)).Length);
            Assert.True(map.GetCell(step.X, step.Y).IsFloor);
        }

        // With the wall extended to y=8, the same search fails, reusing the same NavPath.
        for (int y = 4; y <= 8; y++)
        {
            map.AddWall(4, y);
        }
        Assert.False(pathfinder.FindPath(walker, new MapCoord(2, 2), new MapCoord(6, 2), path));
    }

    [Fact]
    public void ThePlayersRevealReachesEveryCellAMonsterSeesItFrom()
    {
        // Boot.Gauntlet returns a player on a generated map and fills s_prefabs.
        Player player = Boot.Gauntlet(out s_prefabs);
        Map map = player.Map;
        int radius = player.RevealRadiusInTiles;
        // Samples every fifth cell on each axis and skips cells that are missing or not open.
        for (int y = 0; y < map.Height; y += 5)
            for (int x = 0; x < map.Width; x += 5)
            {
                Cell at = map.GetCell(x, y);
                if (at == null || !at.IsOpen())
                    continue;
                player.TeleportTo(at.Coord);
                // A monster sees the player along the line from its own cell.
                for (int dy = -radius; dy <= radius; dy++)
                    for (int dx = -radius; dx <= radius; dx++)
                    {
                        Cell cell = map.GetCell(x + dx, y + dy);
                        // Covers the square of side 2*radius+1 around the player. Every cell there
                        // with a clear line to the player's cell must be revealing or revealed.
                        Assert.True(cell == null || !cell.ClearLineOfSightTo(at.Coord) || cell.IsRevealingOrRevealed);
                    }
            }
    }

    [Fact]
    public void DebugAndTownMapsStartWhereTheirGeneratorsSay()
    {
        boot();
        Map debug = newMap(1f, 1);
        DebugDungeonGenerator generator = new GameObject("Debug").AddComponent<DebugDungeonGenerator>();
        generator.EnemyPrefab = prefab<Actor>("Enemy");
        Assert.True(generator.Generate(debug, new System.Random(1), null));
        // The debug generator starts at (5,5) and leaves (1,1) closed.
        Assert.Equal(new MapCoord(5, 5), debug.GeneratorStartCoord);
        Assert.False(debug.GetCell(1, 1).IsOpen());

        Map town = newMap(1f, 1);
        Assert.True(new GameObject("Town").AddComponent<TownGenerator>().Generate(town, new System.Random(1), null));
        // The town generator succeeds yet leaves the map zero cells wide, with its start at (0,0).
        Assert.Equal(0, town.Width);
        Assert.Equal(new MapCoord(0, 0), town.GeneratorStartCoord);
    }

    [Fact]
    public void EachWallSetPicksFromItsOwnPieces()
    {
        boot();
        Map map = newMap(1f, 1);
        Assert.True(new GameObject("Debug").AddComponent<DebugDungeonGenerator>().Generate(map, new System.Random(1), null));

        var owners = new Dictionary<WallCollection, string>();
        DirectionalWallSet[] sets = new DirectionalWallSet[2];
        // Two wall sets. Every public List<WallCollection> field of each set holds one fresh
        // piece, and owners tags that piece with the set's index and the field's name.
        for (int i = 0; i < 2; i++)
        {
            sets[i] = new GameObject("Walls" + i).AddComponent<DirectionalWallSet>();
            foreach (FieldInfo field in typeof(DirectionalWallSet).GetFields())
            {
                if (field.FieldType == typeof(List<WallCollection>))
                {
                    var piece = new WallCollection();
                    owners[piece] = i + field.Name;
                    field.SetValue(sets[i], new List<WallCollection> { piece });
                }
            }
        }
        // Cell (0,0) of the debug map draws from the NorthWest list, and each set answers from its
        // own pieces.
        Assert.Equal("0NorthWest", owners[sets[0].GetWallCollection(map.GetCell(0, 0), new System.Random(1))]);
        Assert.Equal("1NorthWest", owners[sets[1].GetWallCollection(map.GetCell(0, 0), new System.Random(1))]);
    }

    [Fact]
    public void WaypointsArePlacedAndTheCellsReleased()
    {
        boot();
        Map map = cave(7);
        // The entrance stands at the start coordinate; the theme offers one waypoint prefab.
        Actor entrance = map.CreateActorAtCoord(new ActorSpec(prefab<Actor>("Entrance")), map.GeneratorStartCoord);
        Theme theme = prefab<Theme>("Theme");
        theme.Waypoints.Add(prefab<Actor>("Waypoint"));
        int before = map.transform.childCount;
        // Run(3) succeeds and adds between one and three children to the map's transform.
        Assert.True(new WaypointPlacer(map, theme, entrance, null).Run(3));
        Assert.InRange(map.transform.childCount - before, 1, 3);
        // Afterwards no cell keeps a WaypointPlacerNode.
        foreach (Cell cell in map.CellBounds.EnumerateCells(map))
        {
            Assert.Null(cell.WaypointPlacerNode);
        }
    }
}
