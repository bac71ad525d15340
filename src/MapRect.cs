using System.Collections.Generic;
using AssemblyCSharp;

/// <summary>
/// A rectangle of map cells. Max is inclusive, so a rect from (2,3) to (2,3) holds one cell.
/// </summary>
public struct MapRect
{
    /// <summary>
    /// The empty rect. Encapsulating a coord into it gives the rect of that one coord.
    /// </summary>
    public static readonly MapRect Invalid = new MapRect(MapCoord.Invalid, MapCoord.Invalid);

    public MapCoord Min;
    public MapCoord Max;

    public MapRect(MapCoord min, MapCoord max)
    {
        Min = min;
        Max = max;
    }

    public MapRect(IVector2 min, IVector2 max)
    {
        Min = new MapCoord(min.X, min.Y);
        Max = new MapCoord(max.X, max.Y);
    }

    /// <summary>
    /// Grows the rect just enough to hold the coord.
    /// </summary>
    public void Encapsulate(MapCoord coord)
    {
        if (Min == MapCoord.Invalid)
        {
            Min = coord;
            Max = coord;
            return;
        }
        Min = new MapCoord(System.Math.Min(Min.X, coord.X), System.Math.Min(Min.Y, coord.Y));
        Max = new MapCoord(System.Math.Max(Max.X, coord.X), System.Math.Max(Max.Y, coord.Y));
    }

    /// <summary>
    /// True when the other rect lies wholly inside this one, edges included.
    /// </summary>
    public bool Contains(MapRect other)
    {
        return other.Min.X >= Min.X && other.Max.X <= Max.X &&
            other.Min.Y >= Min.Y && other.Max.Y <= Max.Y;
    }

    /// <summary>
    /// The map's cells inside the rect, row by row from Min. Coords with no cell are skipped.
    /// </summary>
    public IEnumerable<Cell> EnumerateCells(Map map)
    {
        return enumerateCells(map, Min, Max);
    }

    private static IEnumerable<Cell> enumerateCells(Map map, MapCoord min, MapCoord max)
    {
        for (int y = min.Y; y <= max.Y; ++y)
        {
            for (int x = min.X; x <= max.X; ++x)
            {
                Cell cell = map.GetCell(x, y);
                if (cell != null)
                {
                    yield return cell;
                }
            }
        }
    }

    public override string ToString()
    {
        return "[" + Min + " - " + Max + "]";
    }
}
