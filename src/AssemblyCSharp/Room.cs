/*
 * Builds one rectangular room on a Map, links it to other rooms and reshapes its border after the
 * map's cells exist. ConnectTo creates one Connection that is shared by both rooms' lists.
 * PostProcess walks the four border lines of BoundingBox through scanBorders with a callback. It
 * first trims runs of door cells to two, then marks the room open if any border cell is doorless
 * floor, and otherwise adds arches and tints the inner floor ring. SelectWallType reads that open
 * flag, so it must run after PostProcess.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
	public class Room
	{
        /// <summary>
        /// These bounds are handed to Rand.Next when ConnectTo is called without a positive width.
        /// </summary>
        private static int s_connectionWidthMin = 1;
        private static int s_connectionWidthMax = 5;

        private Map m_map;
        private int m_id;

        public MapRect BoundingBox;
        /// <summary>
        /// Stays null until the first connection is added. IsConnectedTo and the grid generator's
        /// chain builder both treat null as "no connections yet".
        /// </summary>
        public LinkedList<Connection> Connections;

        /// <summary>
        /// Set only by convertRoomToOpen during PostProcess. Once it is true, PostProcess skips
        /// arches and edge tinting, and SelectWallType leaves the room's cells untouched.
        /// </summary>
        private bool m_open;

		/// <summary>
		/// gridX and gridY are the room's grid-cell position, which the generator uses to measure
		/// distances between rooms.
		/// </summary>
		public Room(MapRect bounds, Map map, int id, int gridX, int gridY)
		{
            m_id = id;

			BoundingBox = bounds;
            m_map = map;
            GridX = gridX;
            GridY = gridY;
		}

        public Map Map { get { return m_map; } }
        public int Id { get { return m_id; } }
     
        public int GridX { get; private set; }
        public int GridY { get; private set; }

        /// <summary>
        /// Checks both orientations of each connection because the room that called ConnectTo is
        /// stored as Room1. Returns false while Connections is null.
        /// </summary>
        public bool IsConnectedTo(Room other)
        {
            if (Connections != null)
            {
                foreach (Connection connection in Connections)
                {
                    if ((connection.Room1 == this && connection.Room2 == other) || (connection.Room1 == other && connection.Room2 == this))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A null otherRoom is ignored, and a connectionWidth of zero or less picks a random width.
        /// Duplicates are not checked here, so callers test IsConnectedTo first. The same
        /// Connection instance goes into both rooms' lists, which is why instancing code checks
        /// Instanced before building it.
        /// </summary>
        public void ConnectTo(Room otherRoom, int connectionWidth = -1, Connection.PointSelect thisRoomPoint = Connection.PointSelect.Random, Connection.PointSelect otherRoomPoint = Connection.PointSelect.Random)
        {
            if (otherRoom == null)
            {
                return;
            }

            if (connectionWidth <= 0)
            {
                connectionWidth = m_map.Rand.Next(s_connectionWidthMin, s_connectionWidthMax);
            }

            Connection connection = new Connection(this, otherRoom, connectionWidth, thisRoomPoint, otherRoomPoint);

            addConnection(connection);
            otherRoom.addConnection(connection);
        }

        /// <summary>
        /// Creates the list lazily, so Connections stays null for a room that never connects.
        /// </summary>
        private void addConnection(Connection connection)
        {
            if (Connections == null)
            {
                Connections = new LinkedList<Connection>();
            }

            Connections.AddLast(connection);
        }

        /// <summary>
        /// For a room that is not open, turns every non-floor cell inside the bounding box, border
        /// included, into a wall. Floor cells keep their kind.
        /// </summary>
        public void SelectWallType(System.Random rand, CellSet cellSet)
        {
            if (!m_open)
            {
                Cell.Kind wallKind = Cell.Kind.Wall;
                {
                    MapRect cellBounds = BoundingBox;

                    foreach (Cell cell in cellBounds.EnumerateCells(m_map))
                    {
                        if (cell.CellKind != Cell.Kind.Floor)
                        {
                            cell.CellKind = wallKind;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stop ends the whole scan, not only the current border, because every border loop also
        /// checks the last result.
        /// </summary>
        private enum BorderResult
        {
            Continue,
            Stop,
        }

        private class BorderCallbackData
        {
            public virtual void NewBorder() { }
        }

        /// <summary>
        /// DoorRunCount counts consecutive door cells along the current border. It resets at each
        /// border start, so a run never continues around a corner.
        /// </summary>
        private class DoorRunData : BorderCallbackData
        {
            public int DoorRunCount;

            public override void NewBorder()
            {
                DoorRunCount = 0;
            }
        }

        private class ArchesData : DoorRunData
        {
            public CellSet CellSet;
            public Cell LastCell;
        }

        private delegate BorderResult RoomBorderCallback(Cell cell, BorderCallbackData userData);

        /// <summary>
        /// Keeps at most two door cells per run. On the first cell, OpenToLeftHingeRight becomes
        /// OpenToLeftHingeLeft and OpenToRightHingeLeft becomes OpenToRightHingeRight, and the
        /// second cell does the reverse. From the third cell on, the door is cleared and a wall
        /// added. For a run of four door cells, cells one and two stay as doors with opposite
        /// hinges and cells three and four become walls. Any non-door cell resets the count.
        /// </summary>
        BorderResult processWalls(Cell cell, BorderCallbackData userData)
        {
            DoorRunData data = userData as DoorRunData;

            if (cell.DoorDirection != Door.Direction.None)
            {
                ++data.DoorRunCount;

                if (data.DoorRunCount == 1)
                {
                    if (cell.DoorDirection == Door.Direction.OpenToLeftHingeRight)
                    {
                        cell.DoorDirection = Door.Direction.OpenToLeftHingeLeft;
                    }
                    else if (cell.DoorDirection == Door.Direction.OpenToRightHingeLeft)
                    {
                        cell.DoorDirection = Door.Direction.OpenToRightHingeRight;
                    }
                }
                else if (data.DoorRunCount == 2)
                {
                    if (cell.DoorDirection == Door.Direction.OpenToLeftHingeLeft)
                    {
                        cell.DoorDirection = Door.Direction.OpenToLeftHingeRight;
                    }
                    else if (cell.DoorDirection == Door.Direction.OpenToRightHingeRight)
                    {
                        cell.DoorDirection = Door.Direction.OpenToRightHingeLeft;
                    }
                }
                else if (data.DoorRunCount >= 3)
                {
                    cell.DoorDirection = Door.Direction.None;
                    m_map.AddWall(cell.Coord.X, cell.Coord.Y);
                }
            }
            else
            {
                data.DoorRunCount = 0;
            }

            return BorderResult.Continue;
        }

        /// <summary>
        /// Runs after processWalls, so the second cell of a surviving pair carries the second-cell
        /// hinge direction. On that cell it asks the cell set for an arch, passing a coordinate
        /// pair chosen by the door direction (other directions pass zeros). If an arch is returned,
        /// it is created at that cell's coordinate.
        /// </summary>
        BorderResult addArches(Cell cell, BorderCallbackData userData)
        {
            ArchesData data = userData as ArchesData;

            if (cell.DoorDirection != Door.Direction.None)
            {
                ++data.DoorRunCount;

                if (data.DoorRunCount == 2)
                {
                    int archX = 0;
                    int archY = 0;

                    if (cell.DoorDirection == Door.Direction.OpenToLeftHingeRight)
                    {
                        archX = 1;
                        archY = 4;
                    }
                    else if (cell.DoorDirection == Door.Direction.OpenToRightHingeLeft)
                    {
                        archX = 4;
                        archY = 1;
                    }

                    CellSet cellSet = data.CellSet;

                    Actor arch = cellSet.SelectArch(archX, archY);
                    if (arch != null)
                    {
                        m_map.CreateActorAtCoord(new ActorSpec(arch), cell.Coord, MapBase.CreateActorFlags.None);
                    }
                }
            }
            else
            {
                data.DoorRunCount = 0;
            }

            data.LastCell = cell;

            return BorderResult.Continue;
        }

        /// <summary>
        /// The first doorless floor cell on any border means the border has an opening. Every door
        /// on the border is then cleared by a nested scan, the room is marked open, and returning
        /// Stop ends the outer scan.
        /// </summary>
        BorderResult convertRoomToOpen(Cell cell, BorderCallbackData userData)
        {
            if (cell.CellKind == Cell.Kind.Floor && cell.DoorDirection == Door.Direction.None)
            {
                // This nested scan passes null userData, so no per-border reset happens and
                // removeDoors visits every border cell.
                scanBorders(removeDoors, null);
                m_open = true;
                return BorderResult.Stop;
            }

            return BorderResult.Continue;
        }

        BorderResult removeDoors(Cell cell, BorderCallbackData userData)
        {
            cell.DoorDirection = Door.Direction.None;
            return BorderResult.Continue;
        }

        /// <summary>
        /// Calls the callback for each non-null cell on the top, bottom, left and right lines of
        /// BoundingBox, in that order. Corner cells lie on two lines and are passed twice. result
        /// carries across borders, so one Stop skips all later cells.
        /// </summary>
        private void scanBorders(RoomBorderCallback callback, BorderCallbackData userData)
        {
            MapRect bounds = BoundingBox;
            BorderResult result = BorderResult.Continue;

            if (userData != null)
            {
                userData.NewBorder();
            }

            // Top border
            for (int x = bounds.Min.X; x <= bounds.Max.X && result == BorderResult.Continue; ++x)
            {
                Cell cell = m_map.GetCell(x, bounds.Min.Y);
                if (cell != null)
                {
                    result = callback(cell, userData);
                }
            }

            if (userData != null)
            {
                userData.NewBorder();
            }

            // Bottom border
            for (int x = bounds.Min.X; x <= bounds.Max.X && result == BorderResult.Continue; ++x)
            {
                Cell cell = m_map.GetCell(x, bounds.Max.Y);
                if (cell != null)
                {
                    result = callback(cell, userData);
                }
            }

            if (userData != null)
            {
                userData.NewBorder();
            }

            // Left border
            for (int y = bounds.Min.Y; y <= bounds.Max.Y && result == BorderResult.Continue; ++y)
            {
                Cell cell = m_map.GetCell(bounds.Min.X, y);
                if (cell != null)
                {
                    result = callback(cell, userData);
                }
            }

            if (userData != null)
            {
                userData.NewBorder();
            }

           // Right border
            for (int y = bounds.Min.Y; y <= bounds.Max.Y && result == BorderResult.Continue; ++y)
            {
                Cell cell = m_map.GetCell(bounds.Max.X, y);
                if (cell != null)
                {
                    result = callback(cell, userData);
                }
            }
        }

        /// <summary>
        /// Order matters: door runs are trimmed before the open test, so the arch pass only sees
        /// pairs that survived trimming.
        /// </summary>
        public void PostProcess(System.Random rand, CellSetColors colors)
        {
            DoorRunData data = new DoorRunData();
            scanBorders(processWalls, data);

            scanBorders(convertRoomToOpen, null);

            if (!m_open)
            {
                ArchesData archesData = new ArchesData();
                archesData.CellSet = m_map.DefaultCellSet;

                scanBorders(addArches, archesData);

                // Marks the ring just inside the bounding box, which is the outer edge of the
                // floor area. For bounds (10,10) to (18,16) that means floor cells with x of 11 or
                // 17, or y of 11 or 15.
                MapRect bounds = BoundingBox;

                int minY = bounds.Min.Y + 1;
                int maxY = bounds.Max.Y - 1;
                int minX = bounds.Min.X + 1;
                int maxX = bounds.Max.X - 1;

                for (int y = minY; y <= maxY; ++y)
                {
                    for (int x = minX; x <= maxX; ++x)
                    {
                        // Interior cells are visited, but only the perimeter of the shrunken
                        // rectangle is changed.
                        if (x == minX || x == maxX || y == minY || y == maxY)
                        {
                            Cell cell = m_map.GetCell(x, y);
                            if (cell != null && cell.CellKind == Cell.Kind.Floor)
                            {
                                cell.SetFlags(Cell.Flags.FloorBorder, true);
                                cell.ChangeBaseColor(colors.RoomEdgeColors);
                            }
                        }
                    }
                }
            }
        }  
    }
}
