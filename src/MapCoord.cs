using System;
using AssemblyCSharp;

/// <summary>
/// A cell coordinate on a map, or the difference of two. X grows eastward and Y southward, so
/// North is (0, -1).
/// </summary>
public struct MapCoord : IEquatable<MapCoord>
{
    /// <summary>
    /// Stands for "no coordinate". No map has a cell there.
    /// </summary>
    public static readonly MapCoord Invalid = new MapCoord(int.MinValue, int.MinValue);

    public int X { get; private set; }
    public int Y { get; private set; }

    public MapCoord(int x, int y) : this()
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// The number of 8-way steps this delta spans: the larger of |X| and |Y|. It saturates at
    /// int.MaxValue, so a delta taken from Invalid does not overflow.
    /// </summary>
    public int Length
    {
        get
        {
            long length = Math.Max(Math.Abs((long)X), Math.Abs((long)Y));
            return (int)Math.Min(length, int.MaxValue);
        }
    }

    public IVector2 ToIVector2()
    {
        return new IVector2(X, Y);
    }

    public static MapCoord operator +(MapCoord a, MapCoord b)
    {
        return new MapCoord(a.X + b.X, a.Y + b.Y);
    }

    public static MapCoord operator -(MapCoord a, MapCoord b)
    {
        return new MapCoord(a.X - b.X, a.Y - b.Y);
    }

    public static bool operator ==(MapCoord a, MapCoord b)
    {
        return a.X == b.X && a.Y == b.Y;
    }

    public static bool operator !=(MapCoord a, MapCoord b)
    {
        return !(a == b);
    }

    public bool Equals(MapCoord other)
    {
        return this == other;
    }

    public override bool Equals(object obj)
    {
        return obj is MapCoord && Equals((MapCoord)obj);
    }

    public override int GetHashCode()
    {
        return X * 397 ^ Y;
    }

    public override string ToString()
    {
        return "(" + X + ", " + Y + ")";
    }
}
