/*
 * Finds grid paths for actors with A* over eight neighbours, and hands out pooled NavPath objects
 * to hold them. FindPath clears the shared open and closed lists, then expands nodes in F order
 * from the open priority queue. Each neighbour is checked against map bounds, Locomotor movement
 * rules and, for diagonals, direction rules. The search ends at the target or fails once the
 * closed list outgrows the search limit. On success, parent links are walked backwards through the
 * closed list to keep only path nodes, which are copied start-first into the caller's NavPath.
 * Because both lists are fields, one instance runs one search at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AssemblyCSharp;

public class Pathfinder
{
    #region Enums

    [Flags]
    public enum PathFlag
    {
        None = 0,
        /// <summary>
        /// Bit flags. PathFlagsToCanMoveFlags maps each one to its Cell.CanMoveToFlags counterpart.
        /// </summary>
        ThroughDestructibles = (1 << 0),
        AvoidTraps = (1 << 1),               
    }

    public enum HeuristicFormula
    {
        Manhattan = 1,
        MaxDXDY = 2,
        DiagonalShortCut = 3,
        Euclidean = 4,
        EuclideanNoSQR = 5,
        Custom1 = 6,
    }

    #endregion

    #region Data Structures

    /**
     * \struct   Node
     * \brief    Structure to store a map coord along with the computed F,G and H values.
     */
    public struct Node {
        /// <summary>
        /// F is G + H, and PX, PY hold the parent coord. The start node is its own parent.
        /// </summary>
        public int F;
        public int G;
        public int H;
        public int X;
        public int Y;
        public int PX;
        public int PY;
    };
    #endregion

    #region Unused?

    //movement
    private int m_horiz;

    //settings
    private bool m_punishChangeDirection;
    private bool m_tieBreaker;
    private Map m_map;

    #endregion
    
    #region Private Data Members
   
    //Open queue and Close queue
    private PriorityQueueB<Node> m_open = new PriorityQueueB<Node>(new ComparePFNode());
    /// <summary>
    /// The closed list keeps expansion order, and the final path is rebuilt from it.
    /// </summary>
    private List<Node> m_close = new List<Node>();
        
    #endregion
    
    #region Settings
    
    /// <summary>
    /// Every step costs 10, so MaxDXDY × 10 equals ten times the least number of eight-way steps to
    /// the end.
    /// </summary>
    private HeuristicFormula m_formula = HeuristicFormula.MaxDXDY;
    /// <summary>
    /// Scale for H, matching the per-step G cost of 10.
    /// </summary>
    private int m_hEstimate = 10;
    /// <summary>
    /// The search fails once more than this many nodes are closed.
    /// </summary>
    private int m_searchLimit = 50;

    #endregion

    private HeapObjectPool<NavPath>    m_pathPool = new HeapObjectPool<NavPath>(16);

    #region Constructors

    public Pathfinder( Map map )
    {
        m_map = map;
    }

    #endregion
    
    #region Comparators

    internal class ComparePFNode : IComparer<Node>
    {

        public ComparePFNode()
        {
        }

        /// <summary>
        /// Equal F compares as 0, so order among ties is left to the queue.
        /// </summary>
        public int Compare(Node x, Node y)
        {
            if (x.F > y.F)
                return 1;
            else if (x.F < y.F)
                return -1;
            return 0; // equal

        }
    }

    #endregion

    #region Public methods

    public NavPath NewPath()
    {
        return m_pathPool.New();
    }

    public void FreePath(NavPath path)
    {
        m_pathPool.Free(path);
    }

    public static Cell.CanMoveToFlags PathFlagsToCanMoveFlags(PathFlag pathFlags)
    {
        Cell.CanMoveToFlags flags = 0;

        if ((pathFlags & PathFlag.ThroughDestructibles) != 0)
        {
            flags |= Cell.CanMoveToFlags.IgnoreDestructibles;
        }

        if ((pathFlags & PathFlag.AvoidTraps) != 0)
        {
            flags |= Cell.CanMoveToFlags.AvoidTraps;
        }

        return flags;
    }

    /**
     * \fn    FindPath( Actor actor, MapCoord start, MapCoord end, NavPath destNavPath, PathFlag pathFlags )
     * \brief A* Pathfinder.
     * \param actor Actor that wishes to have a path found, used for checking valid map coords.
     * \param start Starting coordinate.
     * \param end Target coordinate.
     * \param destNavPath Path that receives the result.
     * \param pathFlags Movement options for the search.
     */
    public bool FindPath(Actor actor, MapCoord start, MapCoord end, NavPath destNavPath, PathFlag pathFlags = PathFlag.None )
    {
        if (actor == null)
        {
            UnityEngine.Debug.LogError("Missing actor for pathfinding");
            return false;
        }

        if (destNavPath == null)
        {
            UnityEngine.Debug.LogError("No nav path provided for pathfind result. ACTOR="+actor);
            return false;
        }

        // The result is reset first, so a false return leaves the path empty.
        destNavPath.ResetPath();

        Node parentNode = new Node();

        bool isPathFound = false;
        int W = m_map.Width;
        int H = m_map.Height;

        m_open.Clear();
        m_close.Clear();

        parentNode.G = 0;								//reset parent node G
        // Start H is set to m_hEstimate rather than a distance. The start is the only open node at
        // that point, so this does not change which node is popped first.
        parentNode.H = m_hEstimate;
        parentNode.F = parentNode.G + parentNode.H;		//calculate F score for parent node

        parentNode.X = start.X;
        parentNode.Y = start.Y;
        parentNode.PX = parentNode.X;
        parentNode.PY = parentNode.Y;

        m_open.Push(parentNode);

        Cell.CanMoveToFlags moveFlags = PathFlagsToCanMoveFlags(pathFlags);

        while (m_open.Count > 0)
        {
            parentNode = m_open.Pop();

            //Is it the target node
            if (parentNode.X == end.X && parentNode.Y == end.Y)
            {
                m_close.Add(parentNode);
                isPathFound = true;
                break;
            }
            else
            {
                // The limit applies only to non-goal nodes: with the default of 50, the search
                // fails when a 51st node would be closed.
                if (m_close.Count > m_searchLimit)
                    return false;
            }

            if (m_punishChangeDirection)
                m_horiz = (parentNode.X - parentNode.PX);

            MapCoord parentCoord = new MapCoord(parentNode.X, parentNode.Y);

            // Let's calculate each successors
            for (int i = 0; i < 8; i++)
            {
                Node newNode;
                newNode = new Node();

                int stepX = s_direction[i, 0];
                int stepY = s_direction[i, 1];
                    
                newNode.X = (parentNode.X + stepX);
                newNode.Y = (parentNode.Y + stepY);
                
                if (newNode.X < 0 ||
                    newNode.Y < 0 ||
                    newNode.X >= W ||
                    newNode.Y >= H)
                {
                        continue;
                }
                
                Cell newCell = m_map.GetCell(newNode.X, newNode.Y);
                    
                if (newCell == null)
                {
                    continue;
                }

                // Blocked cells are skipped unless they are the end cell, so a blocked destination
                // can still be reached as the goal.
                if (!Locomotor.CanMoveToCell(actor, newCell, moveFlags))
                {
                    //It's destination - do not stop there
                    if (newCell.Coord != end)
                    {
                        continue;
                    }
                }

                // Determine if this is a diagonal move, if so, we need to check against
                // permanent obstructions when moving to ensure this is a valid move
                bool isDiagonal = (stepX != 0 && stepY != 0);
                         
                // Diagonals must also pass Locomotor.CanMoveDirection from the parent, so
                // obstructions beside the diagonal can rule them out.
                if (isDiagonal)
                {
                    MapCoord deltaCoord = newCell.Coord - parentCoord;
                    Map.Direction direction = Map.CoordDeltaToDirection(deltaCoord);

                    if (!Locomotor.CanMoveDirection(actor, m_map, parentCoord, direction, moveFlags))
                    {
                        continue;
                    }
                }

                // Straight and diagonal steps both cost 10, so G is ten times the step count;
                // three steps from the start give G = 30.
                int newG = (parentNode.G + 10);

                if (newG == parentNode.G) // unchanged, cannot move here
                {
                    continue;
                }
                    
                if (m_punishChangeDirection)
                {
                    if ((newNode.X - parentNode.X) != 0 && m_horiz == 0)
                        newG += 20;

                    if ((newNode.Y - parentNode.Y) != 0 && m_horiz != 0)
                        newG += 20;
                }

                // Is it on Open List already
                int oldOpenMatch = -1;
                // A linear scan of the open list. A match with a G no larger than newG makes this
                // successor redundant.
                for (int io = 0; io < m_open.Count; io++)
                {
                    if (m_open[io].X == newNode.X)
                    {
                        if (m_open[io].Y == newNode.Y)
                        {
                            oldOpenMatch = io;
                            break;
                        }
                    }
                }

                if (oldOpenMatch != -1)
                {
                    if (m_open[oldOpenMatch].G <= newG)
                    {
                        continue;
                    }
                }

                // Is it on close list already
                int oldCloseMatch = -1;
                // The same check against closed nodes: a cheaper or equal closed entry discards
                // this successor.
                for (int ic = 0; ic < m_close.Count; ic++)
                {
                    if (m_close[ic].X == newNode.X)
                    {
                        if (m_close[ic].Y == newNode.Y)
                        {
                            oldCloseMatch = ic;
                            break;
                        }
                    }
                }

                if (oldCloseMatch != -1)
                {
                    if (m_close[oldCloseMatch].G <= newG)
                    {
                        continue;
                    }
                }

                // Everything is checked, it is the best path up to now
                newNode.PX = parentNode.X;
                newNode.PY = parentNode.Y;
                newNode.G = newG;

                // Given the distance to the end, for a node 3 across and 1 down, Manhattan gives
                // 40, MaxDXDY 30, DiagonalShortCut 20×1 + 10×(4−2) = 40, Euclidean int(10 × √10) =
                // 31, and EuclideanNoSQR 100.
                switch (m_formula)
                {
                    // Any unlisted value falls through to the Manhattan case.
                    default:
                    case HeuristicFormula.Manhattan:
                        newNode.H = m_hEstimate * ((Math.Abs(newNode.X - end.X)) + (Math.Abs(newNode.Y - end.Y)));
                        break;
                    case HeuristicFormula.MaxDXDY:
                        newNode.H = m_hEstimate * Math.Max(Math.Abs(newNode.X - end.X), Math.Abs(newNode.Y - end.Y));
                        break;
                    case HeuristicFormula.DiagonalShortCut:
                        int h_diagonal = Math.Min(Math.Abs(newNode.X - end.X), Math.Abs(newNode.Y - end.Y));
                        int h_straight = (Math.Abs(newNode.X - end.X) + Math.Abs(newNode.Y - end.Y));
                        newNode.H = (m_hEstimate * 2) * h_diagonal + m_hEstimate * (h_straight - 2 * h_diagonal);
                        break;
                    case HeuristicFormula.Euclidean:
                        newNode.H = (int)(m_hEstimate * Math.Sqrt(Math.Pow((newNode.X - end.X), 2) + Math.Pow((newNode.Y - end.Y), 2)));
                        break;
                    case HeuristicFormula.EuclideanNoSQR:
                        newNode.H = (int)(m_hEstimate * (Math.Pow((newNode.X - end.X), 2) + Math.Pow((newNode.Y - end.Y), 2)));
                        break;
                    // With Custom1, H stays at 0 from the new Node, so only G orders the search
                    // unless the tie-breaker adds to it.
                    case HeuristicFormula.Custom1:
                        break;
                }


                if (m_tieBreaker)
                {
                    int dx1 = parentNode.X - end.X;
                    int dy1 = parentNode.Y - end.Y;
                    int dx2 = start.X - end.X;
                    int dy2 = start.Y - end.Y;
                    int cross = Math.Abs(dx1 * dy2 - dx2 * dy1);
                    // The cross product measures how far the parent lies from the straight
                    // start-to-end line. It is scaled by 0.001 and added to H before truncation to
                    // int.
                    newNode.H = (int)(newNode.H + cross * 0.001);
                }

                newNode.F = newNode.G + newNode.H;

                // The node is pushed even when an entry for the same coord with a higher G is
                // still open; that older entry stays in the queue.
                m_open.Push(newNode); // Add it to the open list
            }

            // The parent is closed only after all its successors have been considered.
            m_close.Add(parentNode);
        }

        if (isPathFound) // If a path is found
        {
            // The goal is the last closed node. Walking backwards, each node that is the current
            // node's parent becomes the new current node, and all others are removed. For example,
            // closed [S, A, B, C, G], where G's parent is B and B's parent is S, leaves [S, B, G].
            Node fNode = m_close[m_close.Count - 1];

            for (int i = (m_close.Count - 1); i >= 0; i--)
            {
                if ((fNode.PX == m_close[i].X && fNode.PY == m_close[i].Y) || ((i == (m_close.Count - 1))))
                {
                    fNode = m_close[i];
                }
                else
                {
                    m_close.RemoveAt(i);
                }
            }

            //We've got the path, return it
            for (int i = 0; i < m_close.Count; ++i)
            {
                // The start coord goes in first, so NavPath index 0 is the actor's own position. A
                // route longer than eight coords overflows the NavPath and fails the whole search.
                if (!destNavPath.AddCoord(new MapCoord(m_close[i].X, m_close[i].Y)))
                {
                    // If there's an error adding to the path do not return an invalid path (it may mean
                    // we've casued an error during path finding)
                    destNavPath.ResetPath();
                    return false;
                }
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    #endregion

    #region Static members

    /// <summary>
    /// Neighbour offsets, with the four straight directions first. Y grows southward, so South is
    /// (0, 1).
    /// </summary>
    private static sbyte[,] s_direction = new sbyte[,]{
                                                
        { 0, -1}, // North
        { 1,  0}, // East
        { 0,  1}, // South
        {-1,  0}, // West
        { 1, -1}, // NE
        { 1,  1}, // SE
        {-1,  1}, // SW
        {-1, -1}  // NW
    };

    #endregion
}
