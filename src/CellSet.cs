using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The art a map's cells are built from.
/// </summary>
public class CellSet : MonoBehaviour
{
    /// <summary>
    /// The gateway prefabs placed at a level's ends: the chain's entrance and exit on its first
    /// and last levels, the ways to the previous and next level elsewhere.
    /// </summary>
    [Serializable]
    public class Gateways
    {
        public Gateway EntranceGatewayPrefab;
        public Gateway PrevGatewayPrefab;
        public Gateway ExitGatewayPrefab;
        public Gateway NextGatewayPrefab;
    }

    /// <summary>
    /// An arch prefab and the door opening it fits, in the arch coordinates rooms ask for.
    /// </summary>
    [Serializable]
    public class Arch
    {
        public int ArchX;
        public int ArchY;
        public Actor Prefab;
    }

    public Gateways GatewaySet;
    public List<Arch> Arches = new List<Arch>();

    /// <summary>
    /// The first arch prefab made for the given arch coordinates, or null when the set has none.
    /// </summary>
    public Actor SelectArch(int archX, int archY)
    {
        foreach (Arch arch in Arches)
        {
            if (arch.ArchX == archX && arch.ArchY == archY)
            {
                return arch.Prefab;
            }
        }
        return null;
    }
}
