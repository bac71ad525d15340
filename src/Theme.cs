using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A look for a level's dungeon: the pieces placed to dress it.
/// </summary>
public class Theme : MonoBehaviour
{
    /// <summary>
    /// Waypoint prefabs, one picked at random for each waypoint placed.
    /// </summary>
    public List<Actor> Waypoints = new List<Actor>();

    /// <summary>
    /// The pieces the map's wall cells are drawn with.
    /// </summary>
    public WallSet WallSetPrefab;
}
