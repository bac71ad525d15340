using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// A grid map of cells. X grows eastward and Y southward from (0,0). Each cell is a GameObject
/// under the map's GameObject, made when floor or wall is first added at its coordinate.
/// </summary>
public class Map : MapBase
{
    public enum AddFloorFlag
    {
        None,
    }

    [System.Flags]
    public enum FindCellFlag
    {
        None = 0,
        /// <summary>
        /// The cell is floor with no blocking actor on it.
        /// </summary>
        IsOpen = 1 << 0,
        ClearLOSToCenter = 1 << 1,
        /// <summary>
        /// The main camera shows the cell's centre.
        /// </summary>
        IsOnScreen = 1 << 2,
        IsFloor = 1 << 3,
        IsRevealingOrRevealed = 1 << 4,
        /// <summary>
        /// The cell is not the centre of the search.
        /// </summary>
        IgnoreCenter = 1 << 5,
    }

    /// <summary>
    /// Which of the cells that pass a search FindCellAround returns: any (None) or the nearest.
    /// </summary>
    public enum FindCellBias
    {
        None,
        Closest,
    }

    /// <summary>
    /// The eight ways to step from a cell; the four straight ones come first. None is no step.
    /// </summary>
    public enum Direction
    {
        North,
        East,
        South,
        West,
        Northeast,
        Southeast,
        Southwest,
        Northwest,
        None,
    }

    /// <summary>
    /// The step of each Direction, in enum order. North is (0, -1).
    /// </summary>
    private static readonly MapCoord[] s_directionCoords = new MapCoord[]
    {
        new MapCoord(0, -1),
        new MapCoord(1, 0),
        new MapCoord(0, 1),
        new MapCoord(-1, 0),
        new MapCoord(1, -1),
        new MapCoord(1, 1),
        new MapCoord(-1, 1),
        new MapCoord(-1, -1),
    };

    public CellSet DefaultCellSet;

    /// <summary>
    /// How many waypoints a new dungeon map is given.
    /// </summary>
    private const int kWaypointCount = 2;

    /// <summary>
    /// The current map when it is a grid map, else null.
    /// </summary>
    public static new Map Instance
    {
        get { return MapBase.Instance as Map; }
        private set { MapBase.Instance = value; }
    }

    private Cell[] m_cells = new Cell[0];
    private int m_width;
    private int m_height;
    private MapCoord m_generatorStartCoord = MapCoord.Invalid;
    private bool m_autoWall = true;

    public int Width { get { return m_width; } }

    public int Height { get { return m_height; } }

    /// <summary>
    /// The random the map's generation and play draw from.
    /// </summary>
    public System.Random Rand { get; private set; }

    /// <summary>
    /// The level's colours, or null before the level has chosen them.
    /// </summary>
    public CellSetColors ColorSet { get { return (Level != null) ? Level.MapColors : null; } }

    public MapRect CellBounds { get { return new MapRect(new MapCoord(0, 0), new MapCoord(m_width - 1, m_height - 1)); } }

    /// <summary>
    /// Where the generator wants play to start; Invalid until a generator sets it.
    /// </summary>
    public MapCoord GeneratorStartCoord
    {
        get { return m_generatorStartCoord; }
        set { m_generatorStartCoord = value; }
    }

    /// <summary>
    /// While set, adding floor also walls in each of its eight neighbours that has no cell yet.
    /// </summary>
    public bool AutoWall
    {
        get { return m_autoWall; }
        set { m_autoWall = value; }
    }

    /// <summary>
    /// The seed the map's random was made from, so the same map can be generated again.
    /// </summary>
    public int Seed { get; private set; }

    /// <summary>
    /// Finds paths on this map; made anew when the map is sized.
    /// </summary>
    public Pathfinder Pathfinder { get; private set; }

    /// <summary>
    /// Where the player stood when the map was last saved; Invalid when not saved.
    /// </summary>
    public MapCoord SavedPlayerCoord { get; private set; }

    /// <summary>
    /// The kinds of monster the map was populated with.
    /// </summary>
    public List<Actor> GeneratorPopulatedEnemyPrefabs { get; private set; } = new List<Actor>();

    /// <summary>
    /// Actors loaded with the map, waiting for its cells to stand on.
    /// </summary>
    private List<KeyValuePair<Actor, MapCoord>> m_loadedActors = new List<KeyValuePair<Actor, MapCoord>>();

    /// <summary>
    /// The map is saved as the seed it is generated from, the player's coordinate on it and its
    /// properties.
    /// </summary>
    public override bool Transfer(Player player, LevelSpec levelSpec, Archive archive)
    {
        int seed = Seed;
        archive.TransferInt(ref seed);
        int x = (player != null) ? player.Coord.X : SavedPlayerCoord.X;
        int y = (player != null) ? player.Coord.Y : SavedPlayerCoord.Y;
        archive.TransferInt(ref x);
        archive.TransferInt(ref y);
        if (archive.IsRead())
        {
            Seed = seed;
            SavedPlayerCoord = new MapCoord(x, y);
        }

        if (!Properties.Transfer(archive, false))
        {
            return false;
        }

        // The actors standing on the map, other than the player and its party, which are saved
        // with it, and where they stand.
        List<Actor> actors = new List<Actor>();
        foreach (Actor actor in Actors)
        {
            if (actor != null && actor.GetUltimateContainer() != player && actor.IsInWorld() && actor.Saved)
            {
                actors.Add(actor);
            }
        }
        int count = actors.Count;
        archive.TransferInt(ref count);
        for (int i = 0; i < count; ++i)
        {
            Actor actor = archive.IsWrite() ? actors[i] : null;
            x = archive.IsWrite() ? actor.Coord.X : 0;
            y = archive.IsWrite() ? actor.Coord.Y : 0;
            archive.TransferInt(ref x);
            archive.TransferInt(ref y);
            if (!Actor.TransferToFromArchive(ref actor, archive))
            {
                return false;
            }
            if (archive.IsRead())
            {
                m_loadedActors.Add(new KeyValuePair<Actor, MapCoord>(actor, new MapCoord(x, y)));
            }
        }
        return true;
    }

    /// <summary>
    /// Once the map is made, the actors loaded with it stand where they stood; false when there
    /// were none.
    /// </summary>
    public bool PlaceLoadedActors()
    {
        foreach (KeyValuePair<Actor, MapCoord> loaded in m_loadedActors)
        {
            loaded.Key.ChangeMap(this, loaded.Value);
        }
        bool placed = m_loadedActors.Count > 0;
        m_loadedActors.Clear();
        return placed;
    }

    /// <summary>
    /// Fills a new level with monsters: the kinds the level before had when the level asks for
    /// the same, else its prototype's number of kinds drawn from its theme by the selector. Its
    /// prototype's number of monsters, at the level's rank and each of a quality picked for it,
    /// stand on open floor cells beyond the player's sight from the start.
    /// </summary>
    public void PopulateEnemies(EnemySelector selector, Player player)
    {
        GeneratorPopulatedEnemyPrefabs.Clear();
        LevelPrototype prototype = Level.Prototype;
        if (Level.UsesSameEnemiesFromPreviousLevel())
        {
            Level previous = Level.LevelChain.GetLevelByIndex(Level.LevelChainIndex - 1);
            if (previous != null)
            {
                previous.GetPopulatedEnemies(GeneratorPopulatedEnemyPrefabs);
            }
        }
        LocationTheme theme = Level.LevelChain.LocationThemePrefab;
        if (GeneratorPopulatedEnemyPrefabs.Count == 0 && theme != null)
        {
            selector.SelectPrefabs(GeneratorPopulatedEnemyPrefabs, Rand, theme.EnemyPrefabs, prototype.EnemyKindCount);
        }
        Level.SetPopulatedEnemies(GeneratorPopulatedEnemyPrefabs);
        if (GeneratorPopulatedEnemyPrefabs.Count == 0)
        {
            return;
        }

        List<Cell> open = new List<Cell>();
        foreach (Cell cell in m_cells)
        {
            if (cell != null && cell.IsOpen() && (cell.Coord - m_generatorStartCoord).Length > player.RevealRadiusInTiles)
            {
                open.Add(cell);
            }
        }
        for (int i = 0; i < prototype.EnemyCount && open.Count > 0; ++i)
        {
            int index = Rand.Next(open.Count);
            ActorSpec spec = new ActorSpec(GeneratorPopulatedEnemyPrefabs[Rand.Next(GeneratorPopulatedEnemyPrefabs.Count)]);
            spec.Rank = Level.Rank;
            spec.QualityPrefab = CombatManager.Instance.AllCombatQualities.SelectQuality(Level.Rank, Game.Instance.Random, spec.Prefab, false, player.Properties);
            CreateActorAtCoord(spec, open[index].Coord);
            open.RemoveAt(index);
        }
    }

    /// <summary>
    /// Stands a new map's gateways, the level's entrance where play starts and its exit on the
    /// open floor cell the most steps from there, then its theme's waypoints away from both.
    /// </summary>
    public void PlaceGateways()
    {
        Actor entrance = CreateActorAtCoord(new ActorSpec(Level.GetEntranceGatewayPrefab(this).GetComponent<Actor>()), m_generatorStartCoord);
        Actor exit = CreateActorAtCoord(new ActorSpec(Level.GetExitGatewayPrefab(this).GetComponent<Actor>()), farthestOpenCoord(m_generatorStartCoord));
        new WaypointPlacer(this, Level.Prototype.ThemePrefab, entrance, exit).Run(kWaypointCount);
    }

    /// <summary>
    /// Where the gateway leading the way stands; Invalid when the map has none.
    /// </summary>
    public MapCoord GetGatewayCoord(Gateway.Way way)
    {
        foreach (Actor actor in Actors)
        {
            Gateway gateway = actor.Usable as Gateway;
            if (gateway != null && gateway.Leads == way)
            {
                return actor.Coord;
            }
        }
        return MapCoord.Invalid;
    }

    /// <summary>
    /// The open floor cell reached last by a four-way walk over floor from the start.
    /// </summary>
    private MapCoord farthestOpenCoord(MapCoord start)
    {
        bool[] seen = new bool[m_cells.Length];
        seen[start.Y * m_width + start.X] = true;
        List<Cell> reached = new List<Cell> { GetCell(start) };
        MapCoord farthest = start;
        for (int i = 0; i < reached.Count; ++i)
        {
            if (reached[i].IsOpen())
            {
                farthest = reached[i].Coord;
            }
            for (Direction direction = Direction.North; direction <= Direction.West; ++direction)
            {
                Cell next = GetCell(reached[i].Coord + DirectionToCoord(direction));
                if (next != null && next.IsFloor && !seen[next.Coord.Y * m_width + next.Coord.X])
                {
                    seen[next.Coord.Y * m_width + next.Coord.X] = true;
                    reached.Add(next);
                }
            }
        }
        return farthest;
    }

    /// <summary>
    /// Each wall cell takes its pieces from the wall set, chosen by which neighbours are walls.
    /// </summary>
    public void BuildWalls(WallSet wallSet, System.Random rand)
    {
        foreach (Cell cell in m_cells)
        {
            if (cell != null && cell.CellKind == Cell.Kind.Wall)
            {
                WallCollection walls = wallSet.GetWallCollection(cell, rand);
                if (walls != null)
                {
                    cell.SetWalls(walls);
                }
            }
        }
    }

    /// <summary>
    /// Binds the map to its level; its random is made from seed.
    /// </summary>
    public void Initialize(Level level, LevelSpec levelSpec, int seed)
    {
        Seed = seed;
        SavedPlayerCoord = MapCoord.Invalid;
        Initialize(level, levelSpec, new System.Random(seed));
    }

    /// <summary>
    /// Binds the map to the level it is made for, that level's spec and the random it draws from.
    /// Runs before a generator fills the map.
    /// </summary>
    public void Initialize(Level level, LevelSpec levelSpec, System.Random rand)
    {
        Instance = this;
        Level = level;
        LevelSpec = levelSpec;
        Rand = rand;
    }

    /// <summary>
    /// Sizes the map and drops every cell it had. A size of 0 makes a map with no cells.
    /// </summary>
    public bool InitializeSize(int width, int height)
    {
        if (width < 0 || height < 0)
        {
            Debug.LogError("Invalid map size " + width + "x" + height);
            return false;
        }
        foreach (Cell cell in m_cells)
        {
            if (cell != null)
            {
                Object.Destroy(cell.gameObject);
            }
        }
        m_width = width;
        m_height = height;
        m_cells = new Cell[width * height];
        Pathfinder = new Pathfinder(this);
        return true;
    }

    /// <summary>
    /// The cell at the coordinate, or null when it is outside the map or nothing was placed there.
    /// </summary>
    public Cell GetCell(int x, int y)
    {
        if (x < 0 || y < 0 || x >= m_width || y >= m_height)
        {
            return null;
        }
        return m_cells[y * m_width + x];
    }

    public Cell GetCell(MapCoord coord)
    {
        return GetCell(coord.X, coord.Y);
    }

    /// <summary>
    /// The world position of a cell's centre: one unit per cell, y growing southward.
    /// </summary>
    public Vector3 MapToWorld(MapCoord coord)
    {
        return transform.TransformPoint(new Vector3(coord.X, -coord.Y, 0f));
    }

    public int GetCellCount(Cell.Kind kind)
    {
        int count = 0;
        foreach (Cell cell in m_cells)
        {
            if (cell != null && cell.CellKind == kind)
            {
                ++count;
            }
        }
        return count;
    }

    public void AddFloor(int x, int y, AddFloorFlag flags)
    {
        AddFloor(x, y, null, Color.black, flags);
    }

    public void AddFloor(int x, int y, Color color, AddFloorFlag flags)
    {
        AddFloor(x, y, null, color, flags);
    }

    /// <summary>
    /// Makes the cell floor, creating it if needed; an existing cell keeps its door. A null cell
    /// set means the default one, and black means the level's floor colour.
    /// </summary>
    public void AddFloor(int x, int y, CellSet cellSet, Color color, AddFloorFlag flags)
    {
        Cell cell = getOrCreateCell(x, y);
        if (cell == null)
        {
            return;
        }
        if (cellSet == null)
        {
            cellSet = DefaultCellSet;
        }
        if (color == Color.black)
        {
            CellSetColors colors = ColorSet;
            color = (colors != null) ? colors.FloorColors : Color.white;
        }
        cell.Build(Cell.Kind.Floor, cellSet, color);

        if (m_autoWall)
        {
            for (int ny = y - 1; ny <= y + 1; ++ny)
            {
                for (int nx = x - 1; nx <= x + 1; ++nx)
                {
                    if (nx >= 0 && ny >= 0 && nx < m_width && ny < m_height && GetCell(nx, ny) == null)
                    {
                        AddWall(nx, ny, cellSet);
                    }
                }
            }
        }
    }

    public void AddWall(int x, int y)
    {
        AddWall(x, y, null);
    }

    /// <summary>
    /// Makes the cell wall, creating it if needed; a floor or door cell turns into wall. A null
    /// cell set means the default one.
    /// </summary>
    public void AddWall(int x, int y, CellSet cellSet)
    {
        Cell cell = getOrCreateCell(x, y);
        if (cell == null)
        {
            return;
        }
        cell.Build(Cell.Kind.Wall, (cellSet != null) ? cellSet : DefaultCellSet, Color.white);
        cell.DoorDirection = Door.Direction.None;
    }

    private Cell getOrCreateCell(int x, int y)
    {
        if (x < 0 || y < 0 || x >= m_width || y >= m_height)
        {
            Debug.LogError("Cell (" + x + ", " + y + ") is outside map " + this);
            return null;
        }
        int index = y * m_width + x;
        Cell cell = m_cells[index];
        if (cell == null)
        {
            GameObject cellObject = new GameObject();
            cellObject.transform.SetParent(transform, false);
            cell = cellObject.AddComponent<Cell>();
            cell.Initialize(this, new MapCoord(x, y));
            m_cells[index] = cell;
        }
        return cell;
    }

    /// <summary>
    /// Instances the spec's prefab under the map, stands it on the cell at the coord and makes it
    /// ready. Returns null, with an error, when there is no prefab or no cell there.
    /// </summary>
    public Actor CreateActorAtCoord(ActorSpec spec, MapCoord coord, CreateActorFlags flags = CreateActorFlags.None)
    {
        if (spec == null || spec.Prefab == null)
        {
            Debug.LogError("No actor prefab to create at " + coord);
            return null;
        }
        Cell cell = GetCell(coord.X, coord.Y);
        if (cell == null)
        {
            Debug.LogError("No cell at " + coord + " to create " + spec.Prefab);
            return null;
        }
        Actor actor = Actor.Create(spec, this);
        if (actor == null)
        {
            return null;
        }
        actor.ChangeMap(this, coord);
        actor.OnReady(false);
        return actor;
    }

    /// <summary>
    /// CreateActorAtCoord, returning the new actor's component of type T (the actor itself for an
    /// actor type); null when it has none.
    /// </summary>
    public T CreateActorAtCoord<T>(ActorSpec spec, MapCoord coord, CreateActorFlags flags = CreateActorFlags.None) where T : Component
    {
        Actor actor = CreateActorAtCoord(spec, coord, flags);
        return (actor != null) ? actor.GetComponent<T>() : null;
    }

    /// <summary>
    /// The actors standing on cells inside the rect that pass the filter, in the order they came
    /// to the map (Forward, the one direction), as a copy, so they may move while it is walked.
    /// </summary>
    public IEnumerable<Actor> EnumerateActorsInRect(MapRect rect, EnumDirection direction, Inventory.ActorFilter filter)
    {
        List<Actor> actors = new List<Actor>();
        foreach (Actor actor in Actors)
        {
            if (actor.IsInWorld() && rect.Contains(new MapRect(actor.Coord, actor.Coord)) && (filter == null || filter(actor)))
            {
                actors.Add(actor);
            }
        }
        return actors;
    }

    /// <summary>
    /// How EnumerateCells walks a rect.
    /// </summary>
    public class CellEnumerator
    {
        public enum Options
        {
            None,
        }
    }

    /// <summary>
    /// The map's cells inside the rect, row by row; coords with no cell are skipped.
    /// </summary>
    public IEnumerable<Cell> EnumerateCells(MapRect rect, CellEnumerator.Options options)
    {
        return rect.EnumerateCells(this);
    }

    /// <summary>
    /// The revealer uncovers the hidden actors within radius of at and in sight of it: their
    /// modifiers that hide them come off. True when any did.
    /// </summary>
    public bool RevealHidden(Actor revealer, MapCoord at, int radius)
    {
        MapRect area = new MapRect(at - new MapCoord(radius, radius), at + new MapCoord(radius, radius));
        bool revealed = false;
        foreach (Actor actor in EnumerateActorsInRect(area, EnumDirection.Forward, null))
        {
            ModifierCollection modifiers = actor.GetModifiers();
            if (modifiers != null && ClearLineOfSightTo(at, actor.Coord, true) && modifiers.OnRevealHidden(revealer))
            {
                revealed = true;
            }
        }
        return revealed;
    }

    /// <summary>
    /// True when nothing but floor lies on the straight line between the two cells' centres; the
    /// ends themselves don't count. Actors never block sight, so ignoreActors changes nothing.
    /// </summary>
    public bool ClearLineOfSightTo(MapCoord from, MapCoord to, bool ignoreActors)
    {
        int dx = System.Math.Abs(to.X - from.X), dy = System.Math.Abs(to.Y - from.Y);
        int sx = (from.X < to.X) ? 1 : -1, sy = (from.Y < to.Y) ? 1 : -1;
        int err = dx - dy;
        int x = from.X, y = from.Y;
        while (x != to.X || y != to.Y)
        {
            int err2 = 2 * err;
            if (err2 > -dy)
            {
                err -= dy;
                x += sx;
            }
            if (err2 < dx)
            {
                err += dx;
                y += sy;
            }
            if (x == to.X && y == to.Y)
            {
                break;
            }
            Cell cell = GetCell(x, y);
            if (cell == null || !cell.IsFloor)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when the cell passes every test the flags ask for. The center is where a search
    /// started.
    /// </summary>
    public static bool FilterFindCell(Cell cell, MapCoord center, FindCellFlag flags)
    {
        if (cell == null)
        {
            return false;
        }
        if ((flags & FindCellFlag.IsOpen) != 0 && !cell.IsOpen())
        {
            return false;
        }
        if ((flags & FindCellFlag.IgnoreCenter) != 0 && cell.Coord == center)
        {
            return false;
        }
        if ((flags & FindCellFlag.IsFloor) != 0 && !cell.IsFloor)
        {
            return false;
        }
        if ((flags & FindCellFlag.IsRevealingOrRevealed) != 0 && !cell.IsRevealingOrRevealed)
        {
            return false;
        }
        if ((flags & FindCellFlag.ClearLOSToCenter) != 0 && !cell.Map.ClearLineOfSightTo(center, cell.Coord, true))
        {
            return false;
        }
        if ((flags & FindCellFlag.IsOnScreen) != 0)
        {
            Vector3 screen = CameraManager.Instance.MainCamera.WorldToScreenPoint(cell.Trans.position);
            return ScreenUtils.ScreenBounds().Contains(new Vector3(screen.x, screen.y, 0f));
        }
        return true;
    }

    /// <summary>
    /// A cell of the filled circle of radius around center that passes the flags; with bias None
    /// one drawn at random, with Closest the nearest to center (the first found among equals).
    /// Null when none passes.
    /// </summary>
    public Cell FindCellAround(MapCoord center, int radius, FindCellFlag flags, FindCellBias bias)
    {
        List<Cell> found = new List<Cell>();
        foreach (IVector2 point in Circle.FillEnumerate(center.X, center.Y, radius))
        {
            Cell cell = GetCell(point.X, point.Y);
            if (FilterFindCell(cell, center, flags))
            {
                found.Add(cell);
            }
        }
        if (found.Count == 0)
        {
            return null;
        }
        if (bias == FindCellBias.None)
        {
            return found[Rand.Next(found.Count)];
        }
        Cell closest = found[0];
        foreach (Cell cell in found)
        {
            if (cell.TileRealDistanceTo(center) < closest.TileRealDistanceTo(center))
            {
                closest = cell;
            }
        }
        return closest;
    }

    /// <summary>
    /// The direction of a one-step delta, such as (1, -1) for Northeast; None, with an error, for
    /// any other delta.
    /// </summary>
    public static Direction CoordDeltaToDirection(MapCoord delta)
    {
        for (int i = 0; i < s_directionCoords.Length; ++i)
        {
            if (s_directionCoords[i] == delta)
            {
                return (Direction)i;
            }
        }
        Debug.LogError("Coord delta is not one step " + delta);
        return Direction.None;
    }

    /// <summary>
    /// The one-step delta of a direction; (0, 0) for None.
    /// </summary>
    public static MapCoord DirectionToCoord(Direction direction)
    {
        if (direction < Direction.North || direction >= Direction.None)
        {
            return new MapCoord(0, 0);
        }
        return s_directionCoords[(int)direction];
    }
}
