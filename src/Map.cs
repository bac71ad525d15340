using UnityEngine;

/// <summary>
/// A grid map of cells.
/// </summary>
public class Map : MapBase
{
    public CellSet DefaultCellSet;
}
