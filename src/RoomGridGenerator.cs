/*
 * Builds a map of rectangular rooms on a square grid. The map is split into grid cells sized for
 * the largest room plus spacing, and a random subset of cells each get one randomly sized and
 * placed room. Rooms are chained by repeatedly linking to the nearest room that has no connections
 * yet, plus a few random extra links. createCells then carves each room's floor, instances each
 * connection, and runs every room's PostProcess and then its SelectWallType.
 */
using UnityEngine;
using System.Collections.Generic;
using AssemblyCSharp;

public class RoomGridGenerator : MapGenerator
{
    private int m_roomSpacing;

    public int SizeMaxInTiles = 100;

    public int RoomSizeMin = 5;
    public int RoomSizeMax = 12;

    public int RoomSpacingMin = 3;

    private LinkedList<Room> m_rooms = new LinkedList<Room>();

    protected override bool doGenerateBackground(Map map, System.Random random, Player player)
    {
        m_rooms.Clear();
        // Spacing below 1 is raised to 1 and reported, so grid cells always leave a gap around
        // rooms.
        m_roomSpacing =  Mathf.Max(1, RoomSpacingMin);
        if (RoomSpacingMin < 1)
        {
            Debug.LogError("Room spacing must be at least 1, adjusting");
        }

        if (!base.doGenerateBackground(map, random, player))
        {
            return false;
        }

        if (!this.initRoomMapSize(map))
        {
            return false;
        }

        if (!this.doRoomGridGeneration(map))
        {
            return false;
        }

        return this.createCells(random, map.DefaultCellSet, map.ColorSet);
    }

    protected virtual bool initRoomMapSize(Map map)
    {
        // Scales the area, not the side length: with SizeMaxInTiles 100 and ParamSizePercent 0.25,
        // the side is sqrt(10000 * 0.25) = 50. The truncated result is used for both width and
        // height.
        int roomSquareSize = (int)Mathf.Sqrt((SizeMaxInTiles * SizeMaxInTiles) * this.LevelSpec.Level.Prototype.ParamSizePercent);

        int width = roomSquareSize;
        int height = roomSquareSize;

        if (!map.InitializeSize(width, height))
        {
            return false;
        }

        return true;
    }

    protected virtual bool doRoomGridGeneration(Map map)
    {
        // Create a grid of the rooms
        // For each room, move it to a random location within its grid cell
        // Connect up all the rooms

        int gridCellSize = m_roomSpacing * 2 + RoomSizeMax;

        int gridWidth = map.Width / gridCellSize;
        int gridHeight = map.Height / gridCellSize;

        int gridArea = gridWidth * gridHeight;
        // At least one cell is requested even when ParamFeaturePercent rounds to zero. If the grid
        // has zero area, no room is made and the first-room pick below fails.
        int roomGridCount = Mathf.Max(1, (int)(gridArea * this.LevelSpec.Level.Prototype.ParamFeaturePercent));

        // Which grid cell should we create vs leave empty? room
        bool[,] roomGrids = new bool[gridWidth, gridHeight];

        Picker<IVector2> gridPicker = PickerManager.Instance.NewPicker<IVector2>(map.Rand, IVector2.Zero, false);
        for (int x = 0; x < gridWidth; ++x)
        {
            for (int y = 0; y < gridHeight; ++y)
            {
                gridPicker.Add(new IVector2(x, y));
            }
        }

        int gridIter = roomGridCount;
        while (gridIter-- > 0)
        {
            IVector2 gridXY;
            if (gridPicker.Choose(out gridXY, true))
            {
                roomGrids[gridXY.X, gridXY.Y] = true;
            }
        }

        // Create rooms

        Picker<Room> roomPicker = PickerManager.Instance.NewPicker<Room>(map.Rand, null, false);

        for (int y = 0; y < gridHeight; ++y)
        {
            for (int x = 0; x < gridWidth; ++x)
            {
                if (!roomGrids[x, y])
                {
                    continue;
                }

                IVector2 roomPos = new IVector2(x * gridCellSize + m_roomSpacing, y * gridCellSize + m_roomSpacing);

                int roomWidth = m_map.Rand.Next(RoomSizeMin, RoomSizeMax);
                int roomHeight = m_map.Rand.Next(RoomSizeMin, RoomSizeMax);
                // The offset keeps the room inside its cell minus the spacing. With cell size 18,
                // spacing 3 and width 8, the x offset comes from Rand.Next(0, 4).
                roomPos += new IVector2(m_map.Rand.Next(0, gridCellSize - roomWidth - m_roomSpacing * 2), m_map.Rand.Next(0, gridCellSize - roomHeight - m_roomSpacing * 2));

                IVector2 maxPos = roomPos + new IVector2(roomWidth, roomHeight);

                MapRect roomBounds = new MapRect(roomPos, maxPos);

                Room room = this.createRoom(roomBounds, x, y);
                if (room == null)
                {
                    Debug.LogError("Error creating room");
                    return false;
                }

                roomPicker.Add(room);
            }
        }

        Room roomForChoosingConnections;
        if (!roomPicker.Choose(out roomForChoosingConnections, false))
        {
            Debug.LogError("Unable to pick first room for connections");
            return false;
        }

        Room nextChoiceRoom;
        // ConnectTo gives both rooms a Connections list, and chooseNextConnectRoom skips rooms
        // that have one. This walk therefore reaches each other room once, linking all rooms into
        // a single path; with one room it does nothing.
        while (this.chooseNextConnectRoom(roomForChoosingConnections, out nextChoiceRoom))
        {
            roomForChoosingConnections.ConnectTo(nextChoiceRoom, -1, Connection.PointSelect.Random, Connection.PointSelect.Random);
            roomForChoosingConnections = nextChoiceRoom;
        }

        {
            // About a quarter as many extra links are attempted as there are rooms (2 for 9
            // rooms). Pairs that repeat a room or are already linked are skipped, so fewer links
            // may be added.
            int i = m_rooms.Count / 4;
            while (i-- > 0)
            {
                Room room;
                roomPicker.Choose(out room, false);

                Room other;
                roomPicker.Choose(out other, false);

                if (room == other || room.IsConnectedTo(other) || other.IsConnectedTo(room))
                {
                    continue;
                }

                room.ConnectTo(other);
            }
        }

        return true;
    }

    /// <summary>
    /// Uses squared distance in grid coordinates, not tiles. On ties it keeps the first room in
    /// m_rooms, because the comparison is strict.
    /// </summary>
    private bool chooseNextConnectRoom(Room start, out Room next)
    {
        Vector2 startGridPos = new Vector2(start.GridX, start.GridY);

        next = null;
        float nextDist = 0f;

        foreach (Room r in m_rooms)
        {
            if (r.Connections != null)
            {
                continue;
            }

            if (r == start)
            {
                continue;
            }

            Vector2 rGridPos = new Vector2(r.GridX, r.GridY);
            Vector2 rToStart = (rGridPos - startGridPos);

            float rDist = rToStart.sqrMagnitude;
            if (next == null || rDist < nextDist)
            {
                next = r;
                nextDist = rDist;
            }
        }

        return next != null;
    }


    private Room findRoomOverlapping(MapRect bounds)
    {
        foreach (Room room in m_rooms)
        {
            if (room.BoundingBox.Contains(bounds))
            {
                return room;                    
            }
        }

        return null;
    }

    /// <summary>
    /// Rejects bounds closer than m_roomSpacing to the low map edges or reaching the high edges,
    /// and bounds that an existing room's Contains check accepts. A null result makes
    /// doRoomGridGeneration fail. The id is the room's index in m_rooms.
    /// </summary>
    protected Room createRoom(MapRect bounds, int gridX, int gridY)
    {
        if (bounds.Min.X < m_roomSpacing || bounds.Max.X >= m_map.Width ||
            bounds.Min.Y < m_roomSpacing || bounds.Max.Y >= m_map.Height)
        {
            Debug.LogError("Rejecting room bounds that are outside of map. BOUNDS=" + bounds);
            return null;
        }

        if (findRoomOverlapping(bounds) != null)
        {
            Debug.Log("New room bounds overlap an existing room\n");
            return null;
        }

        Room room = new Room(bounds, m_map, m_rooms.Count, gridX, gridY);
        m_rooms.AddLast(room);

        return room;
    }

    /// <summary>
    /// Fills the bounding box shrunk by one tile on each side, leaving the outer line as the
    /// border. Bounds (10,10) to (18,16) get floor for x 11 to 17 and y 11 to 15.
    /// </summary>
    private void createRoomCells(Room room, CellSetColors colors)
    {
        MapRect bounds = room.BoundingBox;

        int minY = bounds.Min.Y + 1;
        int maxY = bounds.Max.Y - 1;
        int minX = bounds.Min.X + 1;
        int maxX = bounds.Max.X - 1;

        for (int y = minY; y <= maxY; ++y)
        {
            for (int x = minX; x <= maxX; x++)
            {

                // Set floor colors
                Color floorColor = colors.FloorColors;

                m_map.AddFloor(x, y, floorColor, Map.AddFloorFlag.None);
            }
        }
    }

    /// <summary>
    /// Each pass finishes for all rooms before the next starts. PostProcess reads border floor and
    /// door state, so it comes after floors and connections, and SelectWallType needs the open flag
    /// that PostProcess sets. A connection sits in both rooms' lists, so Instanced stops it being
    /// built twice.
    /// </summary>
    private bool createCells(System.Random rand, CellSet cellSet, CellSetColors colors)
    {
        if (m_rooms != null)
        {
            foreach (Room room in m_rooms)
            {
                createRoomCells(room, colors);
            }
        }

        foreach (Room room in m_rooms)
        {
            if (room.Connections != null)
            {
                foreach (Connection conn in room.Connections)
                {
                    if (!conn.Instanced)
                    {
                        conn.Instance(m_map);
                    }
                }
            }
        }

        if (m_rooms != null)
        {
            foreach (Room room in m_rooms)
            {
                room.PostProcess(rand, colors);
            }
        }

        if (m_rooms != null)
        {
            foreach (Room room in m_rooms)
            {
                room.SelectWallType(rand, cellSet);
            }
        }

        return true;
    }

    public override bool GenerateObjects(Map map, System.Random random, Player player)
    {
        if (!base.GenerateObjects(map, random, player))
        {
            return false;
        }

        return true;
    }
}
