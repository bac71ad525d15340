using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Enchants items: an equipment item in its target slot takes the shrine's quality, for gold,
/// when the item's rank is within the shrine's limit.
/// </summary>
public class EnchantmentShrine : MonoBehaviour
{
    public Quality EnchantQualityPrefab;

    /// <summary>
    /// The highest item rank it enchants is this times its own rank; 0 for no limit.
    /// </summary>
    public int RankLimitPerShrineRank;

    /// <summary>
    /// Gold per rank of the item.
    /// </summary>
    public int CostPerItemRank = 10;

    public Actor Actor { get { return GetComponent<Actor>(); } }

    /// <summary>
    /// Zero or less for no limit.
    /// </summary>
    public int GetEnchantingRankLimit()
    {
        return RankLimitPerShrineRank * Actor.GetRank();
    }

    public bool IsWithinShrineRankLimits(Item item)
    {
        int limit = GetEnchantingRankLimit();
        return limit <= 0 || item.GetRank() <= limit;
    }

    public int GetEnchantmentCost(Item item)
    {
        return CostPerItemRank * Mathf.Max(1, item.GetRank());
    }

    /// <summary>
    /// Gives the item the shrine's quality and takes the cost from the player. False, and nothing
    /// done, for an item that is not equipment, has the quality already or is beyond the rank
    /// limit, or, unless IgnoreCost, when the player can't pay. SimulateOnly only tells whether it
    /// would be done.
    /// </summary>
    public bool Enchant(Item item, Player player, Item.EnchantFlag flags, int cost)
    {
        if (!(item is Equipment) || player == null || item.QualityPrefab == EnchantQualityPrefab || !IsWithinShrineRankLimits(item))
        {
            return false;
        }
        bool pays = (flags & Item.EnchantFlag.IgnoreCost) == 0;
        int gold = player.Properties.GetInt(Property.Gold);
        if (pays && gold < cost)
        {
            return false;
        }
        if ((flags & Item.EnchantFlag.SimulateOnly) != 0)
        {
            return true;
        }
        if (pays)
        {
            player.Properties.SetInt(Property.Gold, gold - cost);
        }
        item.ChangeQuality(EnchantQualityPrefab, true);
        Debug.LogFormat("{0} enchanted {1} for {2} gold", Actor.TranslateDisplayName(), item.TranslateDisplayName(), pays ? cost : 0);
        return true;
    }
}
