using AssemblyCSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Generators a cave like structure where floor is generated using a 'Cellular Automata' type algorithm.
/// http://en.wikipedia.org/wiki/Cellular_automaton
/// </summary>
public class CellularAutomataGenerator : MapGenerator
{
    /// <summary>
    /// Rules for one set of generation passes.
    /// </summary>
    [Serializable]
    public class GenerationParams
    {
        // Number of squares with at lesat one wall around them, to create a wall.
        public int R1Cutoff = 5;

        // Number of squares with at lesat 2 walls around above them, to create a wall.
        public int R2Cutoff = 2;

        // Number of generations to execute.
        public int NumGenerations = 4;
    }

    /// <summary>
    /// Walls are still generated and still count in the neighbour rules. This flag only stops wall
    /// tiles from being placed on the map.
    /// </summary>
    public bool NoWalls = false;

    // Maximum width of this generator.
    public int SizeWidthMax = 100;

    // Maximum height of this generator.
    public int SizeHeightMax = 100;

    // initial % of floor seed.
    public int FloorInitialPercent = 40;

    // generation parameters to use.
    public List<GenerationParams> Parameters;

    // Size of this dungeon.
    private int m_width;
    private int m_height;

    // Bounds of the map (minimum and maximum x/y coordinates)
    private int m_minX, m_minY, m_maxX, m_maxY;

    // Element underneath the coordinate
    private struct Element
    {
        /// <summary>
        /// Kind is the current state. KindNext is staged by a generation pass and copied over only
        /// after every cell has been evaluated.
        /// </summary>
        public Cell.Kind Kind;
        public Cell.Kind KindNext;
        /// <summary>
        /// Set by flood fill for floor cells and by corridor carving; it stays null on every other
        /// cell.
        /// </summary>
        public Area Area;
    }

    // Elements of this grid.
    private Element[,] m_elements;

    // List of areas.
    private class Area
    {
        public Area(int id, MapCoord coord)
        {
            m_id = id;
            m_boundingRect = new MapRect(coord, coord);
            InitCoord = coord;
        }

        /// <summary>
        /// Colours cycle by id, so area 7 gets 7 % 6 = 1, which is blue.
        /// </summary>
        private static Color[] s_colors = new Color[] { Color.red, Color.blue, Color.magenta, Color.cyan, Color.green, Color.yellow };
        public MapRect BoundingRect { get { return m_boundingRect; } }
        public int NumCells { get; private set; }
        public Color Color { get { return s_colors[m_id % s_colors.Length]; } }
        public MapCoord InitCoord { get; private set; }
        public override string ToString()
        {
            return string.Format("Area{0}, area.Color={1}", m_id, Color);
        }

        public void AddCoord(MapCoord coord)
        {
            m_boundingRect.Encapsulate(coord);
            ++NumCells;
        }

        private Area m_parent;
        private int m_id;
        private MapRect m_boundingRect = MapRect.Invalid;
    }
    private List<Area> m_areas;

    protected override bool doGenerateBackground(Map map, System.Random random, Player player)
    {
        if (!base.doGenerateBackground(map, random, player))
            return false;

        // The cast truncates, so a ParamSizePercent of 0.75 with a maximum of 100 gives 75 cells.
        // Width and height both scale by the same factor.
        m_width = (int)(LevelSpec.Level.Prototype.ParamSizePercent * SizeWidthMax);
        m_height = (int)(LevelSpec.Level.Prototype.ParamSizePercent * SizeHeightMax);

        // Create the map layout
        {
            if (!map.InitializeSize(m_width, m_height))
                return false;
            map.AutoWall = false;
            m_minX = 0;
            m_minY = 0;
            m_maxX = m_width - 1;
            m_maxY = m_height - 1;
        }
        m_elements = new Element[m_width, m_height];

        seedWalls(100 - FloorInitialPercent, random);
        if (Parameters != null)
        {
            // Parameter sets run in list order, each NumGenerations times; zero or a negative
            // count runs none. With no list, the raw noise is kept.
            foreach (GenerationParams gp in Parameters)
            {
                int count = gp.NumGenerations;
                while (count-- > 0)
                    runGeneration(gp);
            }
        }

        // Find all disconnected areas.
        findAreas();

        // Connect the areas by creating a path between them.
        if (m_areas.Count > 1)
        {
            if (!connectAreas(random))
                return false;
        }

        // Pruning runs after corridors are carved so that the walls lining the new floor survive.
        pruneWalls();
        instanceElements(map, random);

        // The grid and areas are only needed during generation; tiles already live in the map.
        m_elements = null;
        m_areas.Clear();
        m_areas = null;
        return true;
    }

    private void seedWalls(int wallPercent, System.Random random)
    {
        // Out of range, the grid is left unseeded.
        if (wallPercent < 0 || wallPercent > 100)
        {
            Debug.LogError("Invalid percent for generation " + wallPercent);
            return;
        }

        // Templates for wall/floor.
        Element wallTemplate = new Element();
        wallTemplate.Kind = Cell.Kind.Wall;
        wallTemplate.KindNext = Cell.Kind.Invalid;

        Element floorTemplate = new Element();
        floorTemplate.Kind = Cell.Kind.Floor;
        floorTemplate.KindNext = Cell.Kind.Invalid;

        // Create a ring of wall around the level.
        {
            // The border ring is never rewritten by generation passes, so it stays wall and keeps
            // caves closed.
            for (int x = 0; x < m_width; ++x)
            {
                m_elements[x, 0] = wallTemplate;
                m_elements[x, m_height - 1] = wallTemplate;
            }
            for (int y = 0; y < m_height; ++y)
            {
                m_elements[0, y] = wallTemplate;
                m_elements[m_width - 1, y] = wallTemplate;
            }
        }


        for (int y = 1; y < m_height - 1; ++y)
        {
            for (int x = 1; x < m_width - 1; ++x)
            {
                // roll is 0..99, so a value of 40 makes about 40% of interior cells walls. 0 gives
                // all floor and 100 gives all wall.
                int roll = random.Next(100);
                if (roll < wallPercent)
                {
                    m_elements[x, y] = wallTemplate;
                }
                else
                {
                    m_elements[x, y] = floorTemplate;
                }
            }
        }
    }

    /// <summary>
    /// The window includes the centre cell and shrinks where it is clamped at the map edge. Step 1
    /// covers up to 9 cells and step 2 up to 25.
    /// </summary>
    private int numKindsAround(Cell.Kind kind, int centerX, int centerY, int stepsAway)
    {
        // Clamp the min/max bounds
        int minX = Mathf.Clamp(centerX - stepsAway, m_minX, m_maxX);
        int minY = Mathf.Clamp(centerY - stepsAway, m_minY, m_maxY);
        int maxX = Mathf.Clamp(centerX + stepsAway, m_minX, m_maxX);
        int maxY = Mathf.Clamp(centerY + stepsAway, m_minY, m_maxY);

        // Simple count
        int count = 0;
        for (int ky = minY; ky <= maxY; ++ky)
        {
            for (int kx = minX; kx <= maxX; ++kx)
            {
                if (m_elements[kx, ky].Kind == kind)
                    ++count;
            }
        }

        // Done.
        return count;
    }

    /// <summary>
    /// A cell becomes wall if its 3x3 holds at least R1Cutoff walls. It also becomes wall if
    /// R2Cutoff is zero or more and its 5x5 holds at most R2Cutoff walls, which fills wide open
    /// spaces. A negative R2Cutoff turns off the second rule.
    /// </summary>
    private void runGeneration(GenerationParams rules)
    {
        for (int y = 1; y < m_height - 1; ++y)
        {
            for (int x = 1; x < m_width - 1; ++x)
            {
                int r1 = numKindsAround(Cell.Kind.Wall, x, y, 1);
                if (r1 >= rules.R1Cutoff)
                {
                    m_elements[x, y].KindNext = Cell.Kind.Wall;
                    continue;
                }
                else if (rules.R2Cutoff >= 0)
                {
                    int r2 = numKindsAround(Cell.Kind.Wall, x, y, 2);
                    if (r2 <= rules.R2Cutoff)
                    {
                        m_elements[x, y].KindNext = Cell.Kind.Wall;
                        continue;
                    }
                }
                m_elements[x, y].KindNext = Cell.Kind.Floor;
            }
        }
        // Results are committed only after all cells are evaluated, so changes made in this pass
        // never influence neighbours in the same pass.
        for (int y = 1; y < m_height - 1; ++y)
        {
            for (int x = 1; x < m_width - 1; ++x)
            {
                // Element is a struct, so the copy must be written back.
                Element element = m_elements[x, y];
                element.Kind = element.KindNext;
                m_elements[x, y] = element;
            }
        }
    }

    /// <summary>
    /// A cell with no floor in its 3x3 becomes Invalid and gets no tile. Floor cells always see
    /// themselves, so they are never pruned. Because floor is never changed here, scan order does
    /// not matter.
    /// </summary>
    private void pruneWalls()
    {
        for (int y = 0; y < m_height; ++y)
        {
            for (int x = 0; x < m_width; ++x)
            {
                MapCoord min = new MapCoord(Mathf.Clamp(x - 1, m_minX, m_maxX), Mathf.Clamp(y - 1, m_minY, m_maxY));
                MapCoord max = new MapCoord(Mathf.Clamp(x + 1, m_minX, m_maxX), Mathf.Clamp(y + 1, m_minY, m_maxY));
                bool hasFloor = false;
                for (int ky = min.Y; ky <= max.Y; ++ky)
                {
                    for (int kx = min.X; kx <= max.X; ++kx)
                    {
                        if (m_elements[kx, ky].Kind == Cell.Kind.Floor)
                        {
                            hasFloor = true;
                            break;
                        }
                    }
                }
                if (!hasFloor)
                {
                    m_elements[x, y].Kind = Cell.Kind.Invalid;
                }
            }
        }
    }

    /// <summary>
    /// Neighbours are only up, down, left and right, so floor touching only diagonally forms
    /// separate areas. Recursion depth grows with area size.
    /// </summary>
    private void floodFill(int x, int y, Area area)
    {
        if (x < 0 || y < 0 || x >= m_width || y >= m_height)
            return;

        // If target is not floor, skip.
        Element element = m_elements[x, y];
        if (element.Kind != Cell.Kind.Floor)
            return;

        // If we already have an area, skip.
        if (element.Area != null)
            return;

        // Put ourselves in this area.
        area.AddCoord(new MapCoord(x, y));
        // The write goes into the array because the local copy is a struct. The cell is marked
        // before recursing so it is never visited twice.
        m_elements[x, y].Area = area;

        // Go left right up down.
        floodFill(x, y - 1, area);
        floodFill(x - 1, y, area);
        floodFill(x + 1, y, area);
        floodFill(x, y + 1, area);
    }

    private Area createArea(MapCoord coord)
    {
        // The id equals the list index. Areas are found in row-major scan order.
        Area area = new Area(m_areas.Count, coord);
        m_areas.Add(area);
        return area;
    }

    private void findAreas()
    {
        m_areas = new List<Area>();
        for (int y = 0; y < m_height; ++y)
        {
            for (int x = 0; x < m_width; ++x)
            {
                // Skip non floor, unengaged cells
                Element element = m_elements[x, y];
                if (element.Area != null || element.Kind != Cell.Kind.Floor)
                    continue;

                // Create a new area for this cell.
                Area area = createArea(new MapCoord(x, y));

                // Go left right up down.
                floodFill(x, y, area);
            }
        }
    }

    // Picks a random floor cell of the area, falling back to the area's initial coordinate.
    private MapCoord randomFloorInArea(Area area, System.Random rand)
    {
        MapCoord bestCoord = MapCoord.Invalid;
        int bestDistance = int.MaxValue;
        int count = 32;
        while (count-- > 0)
        {
            // The upper bound is exclusive, hence +1. The bounding rect can cover walls and other
            // areas, so hits outside this area are rejected.
            MapCoord coord = new MapCoord(rand.Next(area.BoundingRect.Min.X, area.BoundingRect.Max.X + 1), rand.Next(area.BoundingRect.Min.Y, area.BoundingRect.Max.Y + 1));
            Element element = m_elements[coord.X, coord.Y];
            if (element.Kind != Cell.Kind.Floor || element.Area != area)
                continue;
            MapCoord delta = coord - bestCoord;
            int length = delta.Length;
            if (length < bestDistance)
            {
                bestCoord = coord;
                bestDistance = length;
            }
        }
        // When none of the 32 samples hit, InitCoord is returned; it is always the area's first
        // flood-filled cell.
        if (bestCoord == MapCoord.Invalid)
            return area.InitCoord;
        return bestCoord;
    }

    private bool connectAreas(System.Random rand)
    {
        // Find the largest area.
        Area largestArea = null;
        foreach (var area in m_areas)
        {
            // Strict comparison means that on a tie the first area found wins.
            if (largestArea == null || area.NumCells > largestArea.NumCells)
                largestArea = area;
        }

        // Oonnect all other regions to the largest region.
        for (int areaIndex = 0; areaIndex < m_areas.Count; areaIndex++)
        {
            var area = m_areas[areaIndex];
            if (area == largestArea)
                continue;

            // Get a random point in this area.
            MapCoord start = randomFloorInArea(area, rand);

            // Get a random point on the largest area.
            MapCoord end = randomFloorInArea(largestArea, rand);

            // Make a path between the points.
            Element template = new Element();
            template.Kind = Cell.Kind.Floor;
            template.Area = area;
            bool connected = false;
            // The corridor is carved with a 2x2 brush along the line. Cells take the smaller area
            // until a cell of the largest area, or the end point, is reached.
            foreach (var p in Line.EnumeratePoints(start.ToIVector2(), end.ToIVector2(), false))
            {
                for (int ky = p.Y; ky < (p.Y + 2); ++ky)
                {
                    for (int kx = p.X; kx < (p.X + 2); ++kx)
                    {
                        // This cell cannot be on the boundary.
                        if (kx < 1 || kx >= m_width - 1 || ky < 1 || ky >= m_height - 1)
                            continue;

                        // Wehen we hit the other area, then we are done.
                        if(m_elements[kx,ky].Area == largestArea || (kx == end.X && ky == end.Y))
                        {
                            connected = true;
                            // The remaining cells of this 2x2 block join the largest area, and
                            // carving stops after the block.
                            template.Area = largestArea;
                        }

                        m_elements[kx, ky] = template;
                    }
                }
                if(connected)
                    break;
            }
            // One unconnected area fails the whole generation.
            if(!connected)
            {
                Debug.LogError("Cellular automata generator was unable to connect area!");
                return false;
            }
        }

        // Done.
        return true;
    }

    // Get a random cell set for walls.
    protected virtual CellSet getRandomWallCellSet(System.Random rand) { return null; }

    // Get a random cell set for floor.
    protected virtual CellSet getRandomFloowCellSet(System.Random rand) { return null; }
    private void instanceElements(Map map, System.Random rand)
    {
        for (int y = 0; y < m_height; ++y)
        {
            for (int x = 0; x < m_width; ++x)
            {
                Element element = m_elements[x, y];
                // Invalid cells are the ones pruned as out of sight.
                if (element.Kind == Cell.Kind.Invalid)
                    continue;
                if (element.Kind == Cell.Kind.Floor)
                {
                    // Add a floor with default set.
                    map.AddFloor(x, y, getRandomFloowCellSet(rand), Color.black, Map.AddFloorFlag.None);
                }
                else if (element.Kind == Cell.Kind.Wall && !NoWalls)
                {
                    // Add a wall with default set.
                    map.AddWall(x, y, getRandomWallCellSet(rand));
                }
            }
        }
    }

    /// <summary>
    /// Initialize this map with actors.
    /// </summary>
    /// <param name="map">Map we are generating.</param>
    /// <param name="random">Number generator.</param>
    /// <param name="player">Player to generate for.</param>
    /// <returns></returns>
    public override bool GenerateObjects(Map map, System.Random random, Player player)
    {
        // No objects are added beyond those added by the base class.
        if (!base.GenerateObjects(map, random, player))
            return false;

        return true;
    }
}
