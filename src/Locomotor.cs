using UnityEngine;

/// <summary>
/// Moves an actor from cell to cell; its statics tell where an actor may step.
/// </summary>
public class Locomotor : MonoBehaviour
{
    /// <summary>
    /// Whether the actor is between cells, mid-step. A step is made at once here, so never.
    /// </summary>
    public bool IsLocomoting()
    {
        return false;
    }

    /// <summary>
    /// True when the actor may stand on the cell: it is floor. Actors standing there do not block.
    /// </summary>
    public static bool CanMoveToCell(Actor actor, Cell cell, Cell.CanMoveToFlags flags)
    {
        return cell != null && cell.IsFloor;
    }

    /// <summary>
    /// True when nothing permanent stops a step from the coord in the direction: the cell stepped
    /// to is floor, and for a diagonal step both cells beside the corner are floor too, so a step
    /// never cuts a wall corner.
    /// </summary>
    public static bool CanMoveDirection(Actor actor, Map map, MapCoord from, Map.Direction direction, Cell.CanMoveToFlags flags)
    {
        MapCoord delta = Map.DirectionToCoord(direction);
        if (delta.X == 0 && delta.Y == 0)
        {
            return false;
        }
        if (!CanMoveToCell(actor, map.GetCell(from.X + delta.X, from.Y + delta.Y), flags))
        {
            return false;
        }
        if (delta.X != 0 && delta.Y != 0)
        {
            return CanMoveToCell(actor, map.GetCell(from.X + delta.X, from.Y), flags) &&
                CanMoveToCell(actor, map.GetCell(from.X, from.Y + delta.Y), flags);
        }
        return true;
    }
}
