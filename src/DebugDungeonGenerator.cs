using System;
using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// Generates a map with no walls and a grid of floor cells.
/// </summary>
public class DebugDungeonGenerator : MapGenerator
{
    /// <summary>
    /// Actor to don for 'enemy'
    /// </summary>
    public Actor EnemyPrefab;

    /// <summary>
    /// Prefab for 'candelabra'
    /// </summary>
    public Torch CandleabraPrefab;

    /// <summary>
    /// Prefab for 'chest'
    /// </summary>
    public Chest ChestPrefab;

    /// <summary>
    /// Prefab for 'staff' item.
    /// </summary>
    public Actor StaffPrefab;

    /// <summary>
    /// Width of the map.
    /// </summary>
    public int Width = 10;

    /// <summary>
    /// Height of this map.
    /// </summary>
    public int Height = 10;

    protected override bool doGenerateBackground(Map map, System.Random random, global::Player player)
    {
        if (!base.doGenerateBackground(map, random, player))
            return false;

        // Create a arrea of cells for the tests.
        int width = Width;
        int height = Height;
        if (!map.InitializeSize(width, height))
            return false;
        // Floor is laid inside a one-cell empty border. A 10x10 map gets floor at 1..8 on each
        // axis, which is 64 cells.
        for (int x = 0; x < map.Width - 2; x++)
        {
            for (int y = 0; y < map.Height - 2; y++)
            {
                map.AddFloor(x + 1, y + 1, Map.AddFloorFlag.None);
            }
        }

        // Done.
        return true;
    }

    protected override MapCoord postProcessStartCoord(Map map)
    {
        // Integer division gives (5,5) on a 10x10 map. This is a floor cell whenever the width and
        // height are at least 3.
        return new MapCoord(map.Width / 2, map.Height / 2);
    }

    /// <summary>
    /// Initialize this map with actors.
    /// </summary>
    /// <param name="map">Map we are generating.</param>
    /// <param name="random">Number generator.</param>
    /// <param name="player">Player to generate for.</param>
    /// <returns></returns>
    public override bool GenerateObjects(Map map, System.Random random, global::Player player)
    {
        if (EnemyPrefab != null)
        {
            ActorSpec spec = new ActorSpec(EnemyPrefab);
            spec.Rand = random;
            spec.Rank = 10;

            // (1,1) is the corner floor cell. With no prefab set, no enemy is placed and the
            // method still succeeds.
            map.CreateActorAtCoord(spec, new MapCoord(1, 1), MapBase.CreateActorFlags.None);
        }
        return true;
    }
}
