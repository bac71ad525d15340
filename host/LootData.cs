// Stands in for the prefab assets of the items, the gauntlet's starting loot and the monsters' qualities with their affixes, built in code.
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

public static class LootData
{
    /// <summary>
    /// The loot of a dungeon floor's enemies-killed award.
    /// </summary>
    public static LootTable FloorAwardLoot { get; private set; }

    /// <summary>
    /// The starting loot on the gauntlet manager: a healing potion, which is the loot manager's
    /// healing item, a sword, which strikes as the hero does, a leather armour and a stack of five
    /// rations. On the combat manager, the qualities a monster is given one of, plain three times
    /// in four and champion once, and the affix group of the champion's one affix.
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
        sword.ExecuteSkillPrototype = game.PlayerPrefab.GetComponent<Combat>().SkillPrototypes[0];
        PropertyInitialValue attack = GauntletData.initialValue(definitions, Property.AttackBonusOfRank, 0.2f);
        attack.ParameterValues = new List<PropertyInitialValue.ParameterValue> { new PropertyInitialValue.ParameterValue { PrefabParamValue = melee } };
        initialValues(sword, attack);

        Equipment armour = GauntletData.NewPrefab<Equipment>("Leather Armour", prefabs);
        armour.GoldValue = 40;
        initialValues(armour, GauntletData.initialValue(definitions, Property.DefenseBonusOfRank, 0.5f));

        Item ration = GauntletData.NewPrefab<Item>("Ration", prefabs);
        ration.InventoryLimit = 10;
        ration.GoldValue = 2;
        initialValues(ration, GauntletData.initialValue(definitions, Property.Quantity, 5));

        LootTable loot = GauntletData.NewPrefab<LootTable>("StartingLoot", prefabs);
        loot.ItemPrefabs = new List<Actor> { potion, sword, armour, ration };
        foreach (Actor item in loot.ItemPrefabs)
        {
            // An item has no defense of its own; armour's comes from its bonus.
            item.DefenseMultiplier = 0f;
        }
        game.GauntletManagerPrefab.StartingPlayerLoot = loot;
        FloorAwardLoot = floorAwardLoot(potion, sword, prefabs);

        CombatManager combat = game.CombatManagerPrefab;
        CombatQuality plain = GauntletData.NewPrefab<CombatQuality>("Plain", prefabs);
        plain.Weight = 3;
        CombatQuality champion = GauntletData.NewPrefab<CombatQuality>("Champion", prefabs);
        champion.ActorScale = 1.3f;
        champion.HealthMaxMultiplier = 2f;
        champion.DamageMultiplier = 2f;
        champion.AffixCount = 1;
        combat.AllCombatQualities = GauntletData.NewPrefab<AutoQualitySet>("Qualities", prefabs);
        combat.AllCombatQualities.Set = new List<Quality> { plain, champion };

        AffixPrototype stout = GauntletData.NewPrefab<AffixPrototype>("Stout", prefabs);
        stout.PropertyInitialValues.Add(GauntletData.initialValue(definitions, Property.DefenseBonusOfRank, 0.5f));
        AffixGroup toughness = GauntletData.NewPrefab<AffixGroup>("Toughness", prefabs);
        toughness.Affixes.Add(stout);
        combat.AllCombatAffixGroups = GauntletData.NewPrefab<AutoAffixGroupSet>("AffixGroups", prefabs);
        combat.AllCombatAffixGroups.Set = new List<AffixGroup> { toughness };
    }

    /// <summary>
    /// The floor award's loot: a healing potion and a sword, made at the rank of the player it is
    /// given to.
    /// </summary>
    static LootTable floorAwardLoot(Item potion, Weapon sword, Transform prefabs)
    {
        LootTable loot = GauntletData.NewPrefab<LootTable>("FloorAwardLoot", prefabs);
        loot.ItemPrefabs = new List<Actor> { potion, sword };
        return loot;
    }

    static void initialValues(Actor item, PropertyInitialValue value)
    {
        item.InitialProperties = item.gameObject.AddComponent<PropertyCollectionPrototype>();
        item.InitialProperties.InitialValues = new List<PropertyInitialValue> { value };
    }
}
