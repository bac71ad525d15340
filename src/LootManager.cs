using UnityEngine;

/// <summary>
/// Loot data shared by the whole game. A system of the Game, made from its prefab.
/// </summary>
public class LootManager : MonoBehaviour
{
    /// <summary>
    /// The item counted as the player's healing potions.
    /// </summary>
    public Item HealingItemPrefab;

    public static LootManager Instance
    {
        get { return Game.Instance.LootManager; }
    }
}
