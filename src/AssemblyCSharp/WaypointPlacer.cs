/*
 * Places waypoint actors on floor cells that lie far from the entrance, the exit and any waypoints
 * already placed. Run gives every floor cell a Node, reachable through cell.WaypointPlacerNode,
 * then flood fills breadth-first from each anchor. Each fill removes nodes within
 * CloseToAnchorTileDist steps and blends a distance group into the rest. Nodes are sorted farthest
 * group first; placeWaypoint puts a waypoint in that group and flood fills from it before
 * re-sorting. The cell links are cleared before Run returns, on success or failure.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public struct WaypointPlacer
    {
        public class Node
        {
            public Cell Cell;
            /// <summary>
            /// Holds the stamp of the last fill that enqueued this node. Comparing it with the
            /// current stamp replaces clearing visited flags between fills.
            /// </summary>
            public int OperationStamp;
            /// <summary>
            /// Distance band from the anchors, averaged over every fill that reached the node
            /// beyond the near range; a higher value means farther away.
            /// </summary>
            public int DistanceGroup;
            /// <summary>
            /// Once set, the node has been removed from the candidate list and its DistanceGroup is
            /// no longer updated.
            /// </summary>
            public bool IsCloseToAnchor;

            public class Sorter : IComparer<Node>
            {
                public static Node.Sorter Instance = new Node.Sorter();

                /// <summary>
                /// Compares b to a, which gives descending order, so the largest DistanceGroup is
                /// at index 0 after sorting.
                /// </summary>
                public int Compare(Node a, Node b)
                {
                    return b.DistanceGroup.CompareTo(a.DistanceGroup);
                }
            }
        }

        private List<Node> m_nodes;

        private List<Cell> m_cellsToProcess;

        private Map m_map;
        private Theme m_themePrefab;

        private Actor m_entrance;
        private Actor m_exit;

        /// <summary>
        /// Step count up to which a cell counts as near an anchor; it is also the width of each
        /// distance band.
        /// </summary>
        const int CloseToAnchorTileDist = 25;

        bool m_processedEntrance;
        bool m_processedExit;

        int m_currentOpStamp;

        public WaypointPlacer(Map map, Theme theme, Actor entrance, Actor exit)
        {
            m_map = map;
            m_themePrefab = theme;

            m_entrance = entrance;
            m_exit = exit;

            m_currentOpStamp = 0;
            m_nodes = null;
            m_cellsToProcess = null;

            m_processedEntrance = false;
            m_processedExit = false;
        }

        /// <summary>
        /// Needs an entrance; the exit is optional. Fails if the entrance's own fill never
        /// processes its cell (for example, when that cell is not floor), or if a given exit cannot
        /// be reached from the entrance. A maxWaypoints of zero places nothing but still runs the
        /// fills.
        /// </summary>
        public bool Run(int maxWaypoints)
        {
            if (m_entrance == null)
            {
                Debug.LogErrorFormat("Entrance is required for waypoint placer");
                return false;
            }
                        
            int floorCellCount = m_map.GetCellCount(Cell.Kind.Floor);
            m_nodes = new List<Node>(floorCellCount);
            m_cellsToProcess = new List<Cell>(m_map.Width + m_map.Height);

            // Initialize node graph
            {
                MapRect bounds = m_map.CellBounds;

                for (int y = bounds.Min.Y; y <= bounds.Max.Y; ++y)
                {
                    for (int x = bounds.Min.X; x <= bounds.Max.X; ++x)
                    {
                        Cell cell = m_map.GetCell(x, y);
                        if (cell != null && cell.IsFloor)
                        {
                            WaypointPlacer.Node node = new WaypointPlacer.Node();
                            node.Cell = cell;
                            cell.WaypointPlacerNode = node;

                            m_nodes.Add(node);
                        }
                    }
                }
            }

            floodFill(++m_currentOpStamp, m_entrance.Cell);

            if (!m_processedEntrance || (m_exit != null && !m_processedExit))
            {
                Debug.LogErrorFormat("Waypoint placer could not flood fill from entrance {0} to exit {1}", m_entrance, m_exit);
                releaseCells();
                return false;
            }

            if (m_exit != null)
            {
                // The exit fill also removes nodes near the exit and blends its distances into the
                // groups.
                floodFill(++m_currentOpStamp, m_exit.Cell);
            }

            m_nodes.Sort(WaypointPlacer.Node.Sorter.Instance);

            int numWaypointsRemaining = maxWaypoints;
            // placeWaypoint returns true after each attempt, placed or not, and returns false once
            // the budget or the node list is used up.
            while (placeWaypoint(ref numWaypointsRemaining))
            {
            }            

            releaseCells();
            return true;
        }

        private void releaseCells()
        {
            MapRect bounds = m_map.CellBounds;

            for (int y = bounds.Min.Y; y <= bounds.Max.Y; ++y)
            {
                for (int x = bounds.Min.X; x <= bounds.Max.X; ++x)
                {
                    Cell cell = m_map.GetCell(x, y);
                    if (cell != null && cell.WaypointPlacerNode != null)
                    {
                        cell.WaypointPlacerNode = null;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the leading nodes that share the top DistanceGroup as candidates. It tries chosen
        /// cells until one passes the open-cell filter and an actor is created there, or Choose
        /// returns false. On success, the budget drops by one and a fill from the new waypoint
        /// updates the groups. On failure, that whole group is dropped, so the next call moves to
        /// the next farthest group.
        /// </summary>
        private bool placeWaypoint(ref int numWaypointsRemaining)
        {
            if (m_nodes.Count == 0 || numWaypointsRemaining == 0)
            {
                return false;
            }

            Picker<Cell> picker = PickerManager.Instance.NewPicker<Cell>(m_map.Rand, null, true);

            int importantDistGroup = m_nodes[0].DistanceGroup;
            int numNodesInAddedGroup = 0;

            // Put all nodes in the most important group into the picker, and count them
            for (int i = 0; i < m_nodes.Count; ++i)
            {
                Node node = m_nodes[i];
                if (node.DistanceGroup != importantDistGroup)
                {
                    break;
                }

                picker.Add(node.Cell);
                ++numNodesInAddedGroup;
            }

            Actor placedWaypoint = null;

            // Place a waypoint at the chosen location
            Cell resultCell = null;
            while (picker.Choose(out resultCell, true))
            {
                if (Map.FilterFindCell(resultCell, resultCell.Coord, Map.FindCellFlag.IsOpen))
                {
                    Actor waypointPrefab = m_themePrefab.Waypoints.Random(m_map.Rand, null);

                    ActorSpec waypointSpec = new ActorSpec(waypointPrefab);

                    placedWaypoint = m_map.CreateActorAtCoord(waypointSpec, resultCell.Coord, Map.CreateActorFlags.None);
                    if (placedWaypoint != null)
                    {
                        --numWaypointsRemaining;
                        break;
                    }
                }
            }

            picker.Free();

            if (placedWaypoint == null)
            {
                // Couldn't create anything, remove this part of the picker
                m_nodes.RemoveRange(0, numNodesInAddedGroup);
            }
            else
            {
                // Flood fill from the placed waypoint to get new distance calculations
                floodFill(++m_currentOpStamp, placedWaypoint.Cell);

                m_nodes.Sort(WaypointPlacer.Node.Sorter.Instance);
            }

            return true;
        }

        /// <summary>
        /// The seed counts as step 1, so its neighbours are step 2, and so on.
        /// </summary>
        private void floodFill(int opStamp, Cell cell)
        {
            m_cellsToProcess.Clear();
            tryAddCell(cell.Coord.X, cell.Coord.Y, opStamp);

            processStep(1, opStamp);
        }

        /// <summary>
        /// Handles one breadth-first layer per call. Only the cells present at entry are processed;
        /// the cells they enqueue form the next layer and survive the RemoveRange. The method
        /// recurses with step + 1 until a layer is empty.
        /// </summary>
        private void processStep(int step, int opStamp)
        {                
            if (m_cellsToProcess.Count == 0)
            {
                return;
            }

            int numCellsToProcess = m_cellsToProcess.Count;

            for (int i = 0; i < numCellsToProcess; ++i)
            {
                Cell cell = m_cellsToProcess[i];
                processCell(cell, opStamp, step);
            }

            m_cellsToProcess.RemoveRange(0, numCellsToProcess);

            processStep(step + 1, opStamp);
        }

        /// <summary>
        /// Relies on tryAddCell having admitted only floor cells that have nodes. For a far cell
        /// the band is step / 25, averaged with the stored value using integer division. With a
        /// stored 0 at step 60, the band is 2 and DistanceGroup becomes 1; a later fill at step 110
        /// gives band 4 and (1 + 4) / 2 = 2.
        /// </summary>
        private void processCell(Cell cell, int opStamp, int step)
        {
            WaypointPlacer.Node node = cell.WaypointPlacerNode;

            if (m_entrance.Cell == cell)
            {
                m_processedEntrance = true;
            }
            if (m_exit != null && m_exit.Cell == cell)
            {
                m_processedExit = true;
            }
            if (!node.IsCloseToAnchor)
            {
                if (step <= CloseToAnchorTileDist)
                {
                    node.IsCloseToAnchor = true;
                    m_nodes.Remove(node);
                }
                else
                {
                    int distGroup = (step / CloseToAnchorTileDist);
                    node.DistanceGroup = (node.DistanceGroup + distGroup) / 2;
                }
            }

            tryAddCell(cell.Coord.X + 1, cell.Coord.Y, opStamp);
            tryAddCell(cell.Coord.X - 1, cell.Coord.Y, opStamp);
            tryAddCell(cell.Coord.X, cell.Coord.Y + 1, opStamp);
            tryAddCell(cell.Coord.X, cell.Coord.Y - 1, opStamp);
        }

        /// <summary>
        /// Skips coordinates off the map and non-floor cells. It stamps the node on enqueue, so a
        /// cell joins at most one layer per fill.
        /// </summary>
        private void tryAddCell(int x, int y, int opStamp)
        {
            Cell cell = m_map.GetCell(x, y);
            if (cell != null)
            {
                if (cell.IsFloor)
                {
                    WaypointPlacer.Node node = cell.WaypointPlacerNode;

                    if (node.OperationStamp != opStamp)
                    {
                        node.OperationStamp = opStamp;
                        m_cellsToProcess.Add(cell);
                    }
                }
            }
        }
    }
}
