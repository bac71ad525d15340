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

    /// <summary>
    /// What a sale earns, as a share of the buy value.
    /// </summary>
    public float SellValueMultiplier = 0.5f;

    public Color ColorMoneyValue = Color.yellow;
    public Color ColorNotEnoughMoney = Color.red;
    public Color ColorDonateValue = Color.cyan;

    public static LootManager Instance
    {
        get { return Game.Instance.LootManager; }
    }
}
