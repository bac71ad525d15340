using System;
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

    public Gateways GatewaySet;
}
