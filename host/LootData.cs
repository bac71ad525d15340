// Stands in for the prefab assets of the items and the gauntlet's starting loot, built in code.
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

public static class LootData
{
    /// <summary>
    /// The starting loot on the gauntlet manager: a healing potion, which is the loot manager's
    /// healing item, a sword and a leather armour.
    /// </summary>
    public static void Build(Game game, Transform prefabs, DamageType melee)
    {
        AutoPropertySet definitions = game.PropertyDefinitionManagerPrefab.PropertyDefinitions;
        Item potion = GauntletData.NewPrefab<Item>("Healing Potion", prefabs);
        potion.InventoryLimit = 5;
        potion.GoldValue = 20;
        potion.gameObject.AddComponent<Consumable>().HealFully = true;
        game.LootManagerPrefab.HealingItemPrefab = potion;

        Weapon sword = GauntletData.NewPrefab<Weapon>("Sword", prefabs);
        sword.GoldValue = 50;
        PropertyInitialValue attack = GauntletData.initialValue(definitions, Property.AttackBonusOfRank, 0.2f);
        attack.ParameterValues = new List<PropertyInitialValue.ParameterValue> { new PropertyInitialValue.ParameterValue { PrefabParamValue = melee } };
        initialValues(sword, attack);

        Equipment armour = GauntletData.NewPrefab<Equipment>("Leather Armour", prefabs);
        armour.GoldValue = 40;
        initialValues(armour, GauntletData.initialValue(definitions, Property.DefenseBonusOfRank, 0.5f));

        LootTable loot = GauntletData.NewPrefab<LootTable>("StartingLoot", prefabs);
        loot.ItemPrefabs = new List<Actor> { potion, sword, armour };
        game.GauntletManagerPrefab.StartingPlayerLoot = loot;
    }

    static void initialValues(Actor item, PropertyInitialValue value)
    {
        item.InitialProperties = item.gameObject.AddComponent<PropertyCollectionPrototype>();
        item.InitialProperties.InitialValues = new List<PropertyInitialValue> { value };
    }
}
