/*
 * Generates a town map: it initializes the size to zero by zero before the base background step,
 * and after the base objects are generated it sets the start coordinate to the origin.
 */
using UnityEngine;
using AssemblyCSharp;

public class TownGenerator : MapGenerator
{
    protected override bool doGenerateBackground(Map map, System.Random random, Player player)
    {
        if (!map.InitializeSize(0, 0))
        {
            return false;
        }

        if (!base.doGenerateBackground(map, random, player))
        {
            return false;
        }

        return true;
    }

    public override bool GenerateObjects(Map map, System.Random random, Player player)
    {
        if (!base.GenerateObjects(map, random, player))
        {
            return false;
        }

        map.GeneratorStartCoord = new MapCoord(0, 0);

        return true;
    }
}
