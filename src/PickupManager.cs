using UnityEngine;

/// <summary>
/// The dungeon's system for items lying on the map; the dungeon mode makes one as it starts.
/// </summary>
public class PickupManager : MonoBehaviour
{
}
