// Stands in for the prefab assets of the followers: the inn's recruitable guest with its strike and starting armour, the player's party inventory, the combat manager's ghost form, recall skill and summon inventory, and the tutorial's dialog of a follower's fall, built in code.
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

public static class FollowerData
{
    /// <summary>
    /// A new story's player has Wren in the roster, and a party of three places. A fallen
    /// follower's ghost form, a flock, lasts ten turns, five on levels that shorten it, and ends
    /// with the follower healed; the recall skill is aimed at its user.
    /// </summary>
    public static void Build(Game game, Transform prefabs, DamageType melee)
    {
        CombatManager combat = game.CombatManagerPrefab;
        combat.GhostFormModPrototype = GauntletData.NewPrefab<GhostFormModifierPrototype>("GhostForm", prefabs);
        combat.GhostFormModPrototype.DurationInTurnsDefault = 10;
        combat.GhostFormShortDurationInTurns = 5;
        GhostFormModifierPrototype ghostForm = (GhostFormModifierPrototype)combat.GhostFormModPrototype;
        ghostForm.HealOwnerOnDisable = true;
        ghostForm.GhostFormPrefab = GauntletData.NewPrefab<GhostForm>("GhostFlock", prefabs);
        ghostForm.GhostFormPrefab.FlockAnimator = ghostForm.GhostFormPrefab.gameObject.AddComponent<FlockAnimator>();
        combat.TeleportToOwnerSkillPrototype = GauntletData.NewPrefab<TeleportToOwnerSkillPrototype>("Recall", prefabs);
        combat.TeleportToOwnerSkillPrototype.Cost = new SkillCost();
        combat.TeleportToOwnerSkillPrototype.AllowTargetSelf = true;
        combat.TeleportToOwnerSkillPrototype.RequireHostileToTargetActor = false;
        combat.SummonInventoryPrototype = inventory("InventorySummons", Inventory.Id.Invalid, 4, prefabs);
        game.PlayerPrefab.InventoryPrototypes.Add(inventory("InventoryFollowers", Inventory.Id.Followers, 3, prefabs));
        game.TutorialPrefab.DialogDungeonFollowerDeath = GauntletData.NewPrefab<DialogPrototype>("FollowerDeath", prefabs);
        game.TutorialPrefab.DialogDungeonFollowerDeath.Lines.Add(BootScene.NewText("FollowerDeathLine", prefabs, "A fallen companion lingers as a ghost, and lives again in a while."));
        game.StartingRosterPrefabs.Add(follower(game, prefabs, melee));
    }

    /// <summary>
    /// Wren, on the hero's team: recruitable, a ghost on falling in the story, striking in melee
    /// and starting with a padded vest on.
    /// </summary>
    static Follower follower(Game game, Transform prefabs, DamageType melee)
    {
        AutoPropertySet definitions = game.PropertyDefinitionManagerPrefab.PropertyDefinitions;
        Follower wren = GauntletData.NewPrefab<Follower>("Wren", prefabs);
        wren.DisplayName = BootScene.NewText("WrenName", prefabs, "Wren");
        wren.ActorClassPrefab = game.PlayerPrefab.ActorClassPrefab;
        wren.TeamPrefab = game.PlayerPrefab.TeamPrefab;
        wren.Recruitable = true;
        wren.GhostOnDie = true;
        // Its own cell is revealed, wherever it is left behind, so it can be recalled from there.
        wren.RevealRadiusInTiles = 1;
        SkillPrototype strike = GauntletData.NewPrefab<SkillPrototype>("WrenStrike", prefabs);
        strike.Cost = new SkillCost();
        strike.PayloadPrefab = new List<SkillPrototype.Payload> { new SkillPrototype.Payload { DamageTypePrefab = melee } };
        strike.AnimationExecute = Anim.Id.Attack_01;
        strike.OnCastEffects = MonsterData.Sound("WrenStrike", prefabs);
        wren.gameObject.AddComponent<CombatFollower>().SkillPrototypes.Add(strike);
        GauntletData.skeleton(wren);
        GauntletData.wardrobe(wren);
        wren.gameObject.AddComponent<FollowerAI>();
        wren.gameObject.AddComponent<Locomotor>();
        wren.InventoryPrototypes = new List<InventoryPrototype> { inventory("WrenBody", Inventory.Id.Body, 1, prefabs) };
        wren.InventoryPrototypes[0].IsEquipment = true;
        wren.InitialProperties = wren.gameObject.AddComponent<PropertyCollectionPrototype>();
        wren.InitialProperties.InitialValues = new List<PropertyInitialValue>
        {
            GauntletData.initialValue(definitions, Property.RankBase, 1),
            GauntletData.initialValue(definitions, Property.Health, 100),
        };

        Equipment vest = GauntletData.NewPrefab<Equipment>("Padded Vest", prefabs);
        vest.DefenseMultiplier = 0f;
        vest.InitialProperties = vest.gameObject.AddComponent<PropertyCollectionPrototype>();
        vest.InitialProperties.InitialValues = new List<PropertyInitialValue> { GauntletData.initialValue(definitions, Property.DefenseBonusOfRank, 0.5f) };
        wren.StartingEquipment = GauntletData.NewPrefab<LootTable>("WrenGear", prefabs);
        wren.StartingEquipment.ItemPrefabs = new List<Actor> { vest };
        return wren;
    }

    static InventoryPrototype inventory(string name, Inventory.Id id, int capacity, Transform prefabs)
    {
        InventoryPrototype prototype = GauntletData.NewPrefab<InventoryPrototype>(name, prefabs);
        prototype.Id = id;
        prototype.Capacity = capacity;
        return prototype;
    }
}
