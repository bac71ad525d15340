using System;
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// One square of a map: a component on its own GameObject under the map's GameObject. The map
/// creates cells as floor or wall is added; a coordinate with nothing placed has no cell.
/// </summary>
public class Cell : MonoBehaviour
{
    public enum Kind
    {
        Invalid,
        Floor,
        Wall,
    }

    [Flags]
    public enum Flags
    {
        None = 0,
        /// <summary>
        /// A floor cell on the ring just inside a closed room's walls.
        /// </summary>
        FloorBorder = 1 << 0,
    }

    [Flags]
    public enum CanMoveToFlags
    {
        None = 0,
        IgnoreDestructibles = 1 << 0,
        AvoidTraps = 1 << 1,
    }

    /// <summary>
    /// Whether the player has seen the cell. Cells are hidden until an actor that reveals comes
    /// near, and stay revealed.
    /// </summary>
    public enum RevealState
    {
        Hidden,
        Revealed,
    }

    private Map m_map;
    private MapCoord m_coord = MapCoord.Invalid;
    private Kind m_kind = Kind.Invalid;
    private Flags m_flags;
    private List<Actor> m_actors = new List<Actor>();
    private List<Actor> m_nonBlocking = new List<Actor>();

    public Map Map { get { return m_map; } }

    /// <summary>
    /// The light on the cell; null when nothing lights it.
    /// </summary>
    public CellLight CellLight { get { return GetComponent<CellLight>(); } }

    public MapCoord Coord { get { return m_coord; } }

    public Kind CellKind
    {
        get { return m_kind; }
        set { m_kind = value; }
    }

    public bool IsFloor { get { return m_kind == Kind.Floor; } }

    public RevealState CurrentRevealState { get; private set; }

    /// <summary>
    /// A cell is revealed at once, so it is never caught in the middle of revealing.
    /// </summary>
    public bool IsRevealing { get { return false; } }

    public bool IsRevealingOrRevealed { get { return IsRevealing || CurrentRevealState == RevealState.Revealed; } }

    /// <summary>
    /// Which way the door in this cell opens and where its hinge is; None when the cell holds no
    /// door. Corridors set it where they cross a room's wall ring.
    /// </summary>
    public Door.Direction DoorDirection { get; set; }

    /// <summary>
    /// The art the cell is drawn from.
    /// </summary>
    public CellSet CellSet { get; private set; }

    /// <summary>
    /// The tint of the cell's art before lighting.
    /// </summary>
    public Color BaseColor { get; private set; }

    /// <summary>
    /// The pieces a wall cell is drawn with, one per background state; null until the map's wall
    /// set gives them.
    /// </summary>
    public WallCollection Walls { get; private set; }

    /// <summary>
    /// Set on floor cells only while a WaypointPlacer runs.
    /// </summary>
    public WaypointPlacer.Node WaypointPlacerNode { get; set; }

    public Transform Trans { get { return transform; } }

    /// <summary>
    /// Cells are laid out evenly, with no random vertical offset.
    /// </summary>
    public float RandomVerticalOffset { get { return 0f; } }

    /// <summary>
    /// Where the cell is drawn once revealed: its place on the map, raised by its random vertical
    /// offset.
    /// </summary>
    public Vector3 RevealPosition
    {
        get { return m_map.MapToWorld(m_coord) + new Vector3(0f, RandomVerticalOffset, 0f); }
    }

    /// <summary>
    /// Binds a new cell to its map and place. Only the map calls this, once.
    /// </summary>
    public void Initialize(Map map, MapCoord coord)
    {
        m_map = map;
        m_coord = coord;
        name = "Cell " + coord;
        transform.position = map.MapToWorld(coord);
    }

    /// <summary>
    /// Makes the cell the given kind, drawn from the given art. Only the map calls this.
    /// </summary>
    public void Build(Kind kind, CellSet cellSet, Color baseColor)
    {
        m_kind = kind;
        CellSet = cellSet;
        BaseColor = baseColor;
    }

    /// <summary>
    /// The wall cell takes its pieces; the one for the normal state stands on it.
    /// </summary>
    public void SetWalls(WallCollection walls)
    {
        Walls = walls;
        Instantiate(walls.GetWall(Background.State.Normal), transform);
    }

    public void SetFlags(Flags flags, bool on)
    {
        if (on)
        {
            m_flags |= flags;
        }
        else
        {
            m_flags &= ~flags;
        }
    }

    public void ChangeBaseColor(Color color)
    {
        BaseColor = color;
    }

    public void Reveal()
    {
        CurrentRevealState = RevealState.Revealed;
    }

    /// <summary>
    /// A cell is revealed at once, so there is never a reveal tween left to finish.
    /// </summary>
    public void CompleteRevealTweens()
    {
    }

    /// <summary>
    /// Steps to the coordinate, diagonals counting one.
    /// </summary>
    public int TileDistanceTo(MapCoord coord)
    {
        return (coord - m_coord).Length;
    }

    /// <summary>
    /// The straight-line distance between the cells' centres, in tiles.
    /// </summary>
    public float TileRealDistanceTo(Cell cell)
    {
        return TileRealDistanceTo(cell.m_coord);
    }

    public float TileRealDistanceTo(MapCoord coord)
    {
        MapCoord delta = coord - m_coord;
        return Mathf.Sqrt(delta.X * delta.X + delta.Y * delta.Y);
    }

    public bool ClearLineOfSightTo(MapCoord coord)
    {
        return m_map.ClearLineOfSightTo(m_coord, coord, false);
    }

    /// <summary>
    /// A missile flying over the cell is seen only while the cell is revealed.
    /// </summary>
    public void OnMissileEnterLogicalCell(Missile missile)
    {
        missile.FadableSetAlpha((CurrentRevealState == RevealState.Revealed) ? 1f : 0f);
    }

    /// <summary>
    /// The actor uses the cell: the first actor standing on it that can be used takes the use.
    /// NothingToUse when none can.
    /// </summary>
    public Usable.UseError TryUse(Actor user, Usable.UseAction useAction, Interact.Method method)
    {
        foreach (Actor actor in m_actors.ToArray())
        {
            Usable usable = (actor != null) ? actor.Usable : null;
            if (usable != null)
            {
                return usable.TryUse(user, useAction, method);
            }
        }
        return Usable.UseError.NothingToUse;
    }

    /// <summary>
    /// A floor cell with no blocking actor on it.
    /// </summary>
    public bool IsOpen()
    {
        return IsFloor && NumBlockingActors == 0;
    }

    /// <summary>
    /// The actors on the cell that block it: all but those that stopped blocking, such as a ghost.
    /// A destroyed actor compares equal to null and no longer counts.
    /// </summary>
    public int NumBlockingActors
    {
        get
        {
            int count = 0;
            foreach (Actor actor in m_actors)
            {
                if (actor != null && !m_nonBlocking.Contains(actor))
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Whether the actor on the cell blocks it.
    /// </summary>
    public void ChangeBlocking(Actor actor, bool blocking)
    {
        m_nonBlocking.Remove(actor);
        if (!blocking)
        {
            m_nonBlocking.Add(actor);
        }
    }

    /// <summary>
    /// The z of the actor nearest the camera on the cell; the cell's own with none.
    /// </summary>
    public float GetForemostActorWorldZ()
    {
        float z = transform.position.z;
        foreach (Actor actor in m_actors)
        {
            if (actor != null)
            {
                z = Mathf.Min(z, actor.Trans.position.z);
            }
        }
        return z;
    }

    /// <summary>
    /// Whether the actor may stand here: Locomotor allows the cell and no other actor blocks it.
    /// Actors that fight (those with a Combat) block, unless they stopped blocking, as a ghost
    /// does; traps, fields and items lying here don't.
    /// </summary>
    public bool CanMoveTo(Actor actor, CanMoveToFlags flags)
    {
        if (!Locomotor.CanMoveToCell(actor, this, flags))
        {
            return false;
        }
        foreach (Actor other in m_actors)
        {
            if (other != null && other != actor && other.Combat != null && !m_nonBlocking.Contains(other))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The actors standing here that pass the filter, in the order they came (Forward, the one
    /// direction), as a copy, so they may move while it is walked.
    /// </summary>
    public IEnumerable<Actor> EnumerateActors(EnumDirection direction, Inventory.ActorFilter filter = null)
    {
        List<Actor> actors = new List<Actor>();
        foreach (Actor actor in m_actors)
        {
            if (actor != null && (filter == null || filter(actor)))
            {
                actors.Add(actor);
            }
        }
        return actors;
    }

    /// <summary>
    /// How many traps lie here.
    /// </summary>
    public int NumTraps
    {
        get
        {
            int count = 0;
            foreach (Actor actor in m_actors)
            {
                if (actor != null && actor.Usable is TrapUse)
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Records an actor stepping onto this cell; it blocks unless its blocking is disabled. Only
    /// the actor calls this, as it moves.
    /// </summary>
    public void AddActor(Actor actor)
    {
        m_actors.Add(actor);
        ChangeBlocking(actor, !actor.TestStatus(Actor.Status.BoundsBlockingDisabled));
    }

    /// <summary>
    /// Forgets an actor leaving this cell; false when it was not here. Only the actor calls this.
    /// </summary>
    public bool RemoveActor(Actor actor)
    {
        m_nonBlocking.Remove(actor);
        return m_actors.Remove(actor);
    }

    public IEnumerable<Actor> EnumerateActors()
    {
        return EnumerateActors(EnumDirection.Forward, null);
    }

}
