using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills a map: first the background of floor and walls, then the objects, then the start
/// coordinate. Subclasses override the passes and call the base pass.
/// </summary>
public abstract class MapGenerator : MonoBehaviour
{
    /// <summary>
    /// The map being generated; set by the base background pass.
    /// </summary>
    protected Map m_map;

    /// <summary>
    /// The spec of the level the map is generated for.
    /// </summary>
    public LevelSpec LevelSpec { get { return (m_map != null) ? m_map.LevelSpec : null; } }

    /// <summary>
    /// Runs the background pass, the object pass and the start coordinate pass in that order; then
    /// the wall cells take their pieces from the level's theme, if it has one.
    /// The map must be initialized with its level, spec and random first.
    /// </summary>
    public bool Generate(Map map, System.Random random, Player player)
    {
        if (map == null || random == null)
        {
            Debug.LogError("Generator " + this + " needs a map and a random");
            return false;
        }
        if (!doGenerateBackground(map, random, player))
        {
            Debug.LogError("Generator " + this + " failed to generate the background of " + map);
            return false;
        }
        if (!GenerateObjects(map, random, player))
        {
            Debug.LogError("Generator " + this + " failed to generate the objects of " + map);
            return false;
        }
        map.GeneratorStartCoord = postProcessStartCoord(map);
        Theme theme = map.Level.Prototype.ThemePrefab;
        if (theme != null)
        {
            map.BuildWalls(theme.WallSetPrefab, random);
        }
        return true;
    }

    /// <summary>
    /// Needs no map size, so a subclass may size the map before or after calling it.
    /// </summary>
    protected virtual bool doGenerateBackground(Map map, System.Random random, Player player)
    {
        m_map = map;
        return true;
    }

    /// <summary>
    /// The actors the scene placed under the map join it; then the start coordinate is set to a
    /// random floor cell, or Invalid when the map has no floor.
    /// </summary>
    public virtual bool GenerateObjects(Map map, System.Random random, Player player)
    {
        map.AddSceneActors(map.transform);
        List<MapCoord> floorCoords = new List<MapCoord>();
        for (int y = 0; y < map.Height; ++y)
        {
            for (int x = 0; x < map.Width; ++x)
            {
                Cell cell = map.GetCell(x, y);
                if (cell != null && cell.IsFloor)
                {
                    floorCoords.Add(cell.Coord);
                }
            }
        }
        map.GeneratorStartCoord = (floorCoords.Count > 0) ? floorCoords[random.Next(floorCoords.Count)] : MapCoord.Invalid;
        return true;
    }

    /// <summary>
    /// Gives the final start coordinate once the objects are placed. The base keeps the one the
    /// object pass chose.
    /// </summary>
    protected virtual MapCoord postProcessStartCoord(Map map)
    {
        return map.GeneratorStartCoord;
    }
}
