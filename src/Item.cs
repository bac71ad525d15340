using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// An actor that can be picked up and carried: weapons, armour, potions, gold. Items from the same
/// prefab that are not equipment stack in one inventory slot, their count held in the Quantity
/// property.
/// </summary>
public class Item : BaseItem
{
    /// <summary>
    /// How an enchantment shrine's Enchant goes: only tell whether it would be done, or leave the
    /// cost unpaid.
    /// </summary>
    [System.Flags]
    public enum EnchantFlag
    {
        None = 0,
        SimulateOnly = 1 << 0,
        IgnoreCost = 1 << 1,
    }

    /// <summary>
    /// How many of this item one inventory slot holds; 0 for no limit.
    /// </summary>
    public int InventoryLimit;

    /// <summary>
    /// What one of the item is worth in gold, before its quality.
    /// </summary>
    public int GoldValue;

    /// <summary>
    /// Whether this entry of the item's properties came from an affix gained since the game was
    /// loaded. Items gain no affixes yet, so none did.
    /// </summary>
    public bool IsPropertyFromNewAffix(Property id, PropertyParam param0, PropertyParam param1)
    {
        return false;
    }

    /// <summary>
    /// What count of the item cost to buy: its gold value, times its quality's gold multiplier
    /// when applyQuality, times count, rounded.
    /// </summary>
    public int GetBuyValue(int count, bool applyQuality)
    {
        float multiplier = (applyQuality && QualityPrefab != null) ? QualityPrefab.GoldValueMultiplier : 1f;
        return Mathf.RoundToInt(GoldValue * multiplier * count);
    }

    /// <summary>
    /// What selling count of the item earns: the loot manager's share of their buy value.
    /// </summary>
    public int GetSellValue(int count)
    {
        return Mathf.RoundToInt(GetBuyValue(count, true) * LootManager.Instance.SellValueMultiplier);
    }

    /// <summary>
    /// The experience donating count of the item earns: what selling them would earn in gold.
    /// </summary>
    public int GetDonateValue(int count)
    {
        return GetSellValue(count);
    }

    /// <summary>
    /// Sizes the item as a slot shows it: at the size it is drawn, facing east.
    /// </summary>
    public void SizeForInventory()
    {
        ChangeFacing(Facing.East);
        DrawableSetScale(1f);
    }
}
