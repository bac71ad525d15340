/*
 * Picks wall pieces for a wall cell from which of its four neighbours are also walls. The
 * neighbour pattern becomes a 4-bit mask, the mask is matched against a table built lazily from
 * the public lists, and one entry of the matched list is chosen with the caller's random
 * generator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp;

public class DirectionalWallSet : WallSet
{
    public List<WallCollection> EastT;
    public List<WallCollection> EastWest;
    public List<WallCollection> NorthEast;
    public List<WallCollection> NorthSouth;
    public List<WallCollection> NorthT;
    public List<WallCollection> NorthWest;
    public List<WallCollection> SouthEast;
    public List<WallCollection> SouthT;
    public List<WallCollection> SouthWest;
    public List<WallCollection> WestT;
    public List<WallCollection> X;

    public struct CollectionLookup
    {
        public int Bits;
        public List<WallCollection> Walls;
    }

    /// <summary>
    /// Built from this instance's lists the first time it is asked for a wall collection.
    /// </summary>
    private CollectionLookup[] m_collectionLookup = null;

    /// <summary>
    /// One bit per neighbour, combined with |; north is the cell at Y - 1 and south the cell at Y +
    /// 1.
    /// </summary>
    private static int northBit = 0x01;
    private static int westBit = 0x02;
    private static int southBit = 0x04;
    private static int eastBit = 0x08;

    private void buildLookup()
    {
        // The table covers all 16 masks, so every mask finds a row, and both the isolated cell (0)
        // and the full cross use X. Rows hold the list references present at build time, so a list
        // assigned to a field afterwards is not picked up.
        m_collectionLookup = new CollectionLookup[]
        {
            new CollectionLookup { Bits = 0, Walls = X },

            new CollectionLookup { Bits = northBit, Walls = NorthSouth },
            new CollectionLookup { Bits = southBit, Walls = NorthSouth },
            new CollectionLookup { Bits = westBit, Walls = EastWest },
            new CollectionLookup { Bits = eastBit, Walls = EastWest },
            new CollectionLookup { Bits = westBit | eastBit, Walls = EastWest },
            new CollectionLookup { Bits = southBit | westBit, Walls = NorthEast },
            new CollectionLookup { Bits = northBit | southBit, Walls = NorthSouth },
            new CollectionLookup { Bits = southBit | eastBit, Walls = NorthWest },
            new CollectionLookup { Bits = northBit | westBit, Walls = SouthEast },
            new CollectionLookup { Bits = northBit | eastBit, Walls = SouthWest },

            new CollectionLookup { Bits = southBit | westBit | eastBit, Walls = EastT },
            new CollectionLookup { Bits = northBit | southBit | westBit, Walls = NorthT },
            new CollectionLookup { Bits = northBit | southBit | eastBit, Walls = SouthT },
            new CollectionLookup { Bits = northBit | westBit | eastBit, Walls = WestT },

            new CollectionLookup { Bits = northBit | southBit | westBit | eastBit, Walls = X },
        };
    }

    public override WallCollection GetKeyWallCollection()
    {
        // The key collection is the first entry of X, the list used for isolated and four-way
        // cells.
        return X[0];
    }

    public override WallCollection GetWallCollection(Cell cell, System.Random rand)
    {
        if (m_collectionLookup == null)
            buildLookup();

        if (m_collectionLookup == null)
        {
            Debug.Log("Unable to build wall collection lookup");
            return null;
        }

        if (cell == null)
        {
            Debug.Log("Can't get wall collection for null cell");
            return null;
        }

        // Any non-floor kind counts as a wall, both for this cell and for its neighbours.
        if (cell.CellKind == Cell.Kind.Floor)
        {
            Debug.Log("Cell is not a wall");
            return null;
        }

        int bits = 0x00;
        Map map = cell.Map;
        Cell testCell = null;

        // A neighbour that comes back null is treated like floor. Example: walls north and east
        // give 0x01 | 0x08 = 0x09, which selects SouthWest.
        testCell = map.GetCell(cell.Coord.X, cell.Coord.Y - 1);
        if (testCell != null && testCell.CellKind != Cell.Kind.Floor)
            bits |= northBit;

        testCell = map.GetCell(cell.Coord.X, cell.Coord.Y + 1);
        if (testCell != null && testCell.CellKind != Cell.Kind.Floor)
            bits |= southBit;

        testCell = map.GetCell(cell.Coord.X - 1, cell.Coord.Y);
        if (testCell != null && testCell.CellKind != Cell.Kind.Floor)
            bits |= westBit;

        testCell = map.GetCell(cell.Coord.X + 1, cell.Coord.Y);
        if (testCell != null && testCell.CellKind != Cell.Kind.Floor)
            bits |= eastBit;

        List<WallCollection> collection = null;
        for (int i = 0, iend = m_collectionLookup.Length; i < iend; i++)
        {
            CollectionLookup lookup = m_collectionLookup[i];
            if (lookup.Bits == bits)
            {
                collection = lookup.Walls;
                break;
            }
        }

        // Since every mask is in the table, this is reached only when the matched list field is
        // null.
        if (collection == null)
        {
            Debug.Log("Error finding wall collection list from context in map");
            return null;
        }

        // An entry is chosen by the list's Random extension using the caller's generator.
        return collection.Random(rand);
    }
}
