/*
 * Tests the property system from definitions to storage. PropertyCollection holds typed values
 * keyed by property and optional parameters, clamps and checks them, and reports changes to its
 * owner. It sums or overrides values from child collections and derives stats through formulas
 * that use ProgressionManager. Weapons, equipment, comparers, save archives and quality selection
 * all read through it. Most tests call Boot.Scene first so the managers these calls depend on
 * exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class PropertyTests
{
    /// <summary>
    /// A bare owner that records every change it is told about, and the change's integer value, so
    /// tests can check which sets were announced.
    /// </summary>
    class Owner : IPropertyOwner, IPropertyListener
    {
        public List<PropertyChange> Changes = new List<PropertyChange>();
        public List<int> Values = new List<int>();

        public Owner()
        {
            Properties = new PropertyCollection(this);
        }

        public PropertyCollection Properties { get; private set; }

        public void OnPropertyChanged(PropertyChange change)
        {
            Changes.Add(change);
            Values.Add(change.Value.Int);
        }
    }

    /// <summary>
    /// The first damage type prefab, used as the parameter that per-damage-type properties such as
    /// AttackBase need.
    /// </summary>
    static DamageType melee()
    {
        return CombatManager.Instance.AllDamageTypePrefabs[0];
    }

    [Fact]
    public void DefinitionsAreIndexedByNameAndBadOnesLeftOut()
    {
        Boot.Scene();
        var holder = new GameObject("Definitions");
        holder.SetActive(false);
        PropertyDefinitionManager prefab = holder.AddComponent<PropertyDefinitionManager>();
        prefab.PropertyDefinitions = holder.AddComponent<AutoPropertySet>();
        prefab.PropertyDefinitions.Set = new List<PropertyDefinition>();
        // "Gold" appears twice and "NotAProperty" matches no enum, so the manager has to pick one
        // Gold and flag the bad name.
        foreach (string name in new[] { "Gold", "NotAProperty", "Gold" })
        {
            PropertyDefinition definition = new GameObject(name).AddComponent<PropertyDefinition>();
            definition.EnumString = name;
            prefab.PropertyDefinitions.Set.Add(definition);
        }

        PropertyDefinitionManager manager = PrefabSystem.InstanceSystem(prefab, Game.Instance.gameObject);
        // The first Gold definition is the one indexed, the bad name resolves to Property.Invalid,
        // and Health has no definition here.
        Assert.Same(manager.PropertyDefinitions.Set[0], manager.GetDefinition(Property.Gold));
        Assert.Equal(Property.Invalid, manager.PropertyDefinitions.Set[1].Enum);
        Assert.Null(manager.GetDefinition(Property.Health));
    }

    [Fact]
    public void TypedValuesAreClampedCheckedAndAnnouncedOnce()
    {
        Boot.Scene();
        var owner = new Owner();
        PropertyCollection properties = owner.Properties;

        // RankBase is clamped, so 80 is stored as 50, and a float write or read on this integer
        // property is refused.
        Assert.True(properties.SetInt(Property.RankBase, 80));
        Assert.Equal(50, properties.GetInt(Property.RankBase));
        Assert.False(properties.SetFloat(Property.RankBase, 2f));
        Assert.False(properties.TryGetFloat(out float unused, Property.RankBase));

        // An unset Quantity reads as 1, yet HasProperty still reports it absent.
        Assert.Equal(1, properties.GetInt(Property.Quantity));
        Assert.False(properties.HasProperty(Property.Quantity));

        owner.Changes.Clear();
        owner.Values.Clear();
        Assert.True(properties.SetInt(Property.Gold, 7));
        Assert.True(properties.SetInt(Property.Gold, 7));
        Assert.True(properties.SetInt(Property.Generation, 3));
        // Setting Gold to the same 7 twice and setting Generation produce only one announcement,
        // carrying 7.
        Assert.Equal(new[] { 7 }, owner.Values);

        // AttackBase takes a damage type parameter, so a write without one fails, and Health
        // refuses an integer parameter.
        Assert.True(properties.SetFloat(Property.AttackBase, 4f, new PropertyParam(melee())));
        Assert.Equal(4f, properties.GetFloat(Property.AttackBase, new PropertyParam(melee())));
        Assert.False(properties.SetFloat(Property.AttackBase, 4f));
        Assert.False(properties.SetFloat(Property.Health, 4f, new PropertyParam(3)));

        // Invulnerable counts 0 to 2 and back to 1, and a second Remove fails because nothing is
        // left.
        Assert.True(properties.Increment(Property.Invulnerable));
        Assert.True(properties.Increment(Property.Invulnerable));
        Assert.True(properties.Decrement(Property.Invulnerable));
        Assert.Equal(1, properties.GetInt(Property.Invulnerable));
        Assert.True(properties.Remove(Property.Invulnerable));
        Assert.False(properties.Remove(Property.Invulnerable));
    }

    [Fact]
    public void ChildValuesCountTowardsTheParent()
    {
        Boot.Scene();
        var actor = new Owner();
        var modifier = new Owner();
        actor.Properties.SetInt(Property.MovementRestricted, 1);
        modifier.Properties.SetInt(Property.MovementRestricted, 2);
        modifier.Properties.SetInt(Property.Generation, 9);

        // Adding the same child twice returns false the second time.
        Assert.True(actor.Properties.AddChild(modifier.Properties));
        Assert.False(actor.Properties.AddChild(modifier.Properties));
        // MovementRestricted sums the parent's 1 and the child's 2, and Generation shows the
        // child's 9 while the parent has none.
        Assert.Equal(3, actor.Properties.GetInt(Property.MovementRestricted));
        Assert.Equal(9, actor.Properties.GetInt(Property.Generation));
        actor.Properties.SetInt(Property.Generation, 4);
        // Once the parent has its own Generation of 4, that value is read instead of a sum of 13.
        Assert.Equal(4, actor.Properties.GetInt(Property.Generation));

        Assert.True(actor.Properties.RemoveChild(modifier.Properties));
        // After the child is removed, only the parent's own 1 remains.
        Assert.Equal(1, actor.Properties.GetInt(Property.MovementRestricted));
    }

    [Fact]
    public void FormulasDeriveStatsFromStoredValues()
    {
        Boot.Scene();
        ProgressionManager progression = ProgressionManager.Instance;
        var owner = new Owner();
        PropertyCollection properties = owner.Properties;
        // With no RankBase set, Rank does not read above 1.
        Assert.False(properties.TryGetInt(out int noRank, Property.Rank) && noRank > 1);

        properties.SetInt(Property.RankBase, 3);
        Assert.Equal(3, properties.GetInt(Property.Rank));

        properties.SetFloat(Property.HealthBonusOfRank, 50f);
        // HealthBonusOfRank is a percentage of rank health, so 50 gives half of the health for
        // rank 3.
        Assert.Equal(progression.CalculateHealthByRank(3) / 2f, properties.GetFloat(Property.HealthBonus), 3);

        properties.SetFloat(Property.DefenseBase, 5f);
        Assert.Equal(5f, properties.GetFloat(Property.Defense), 3);
        properties.SetFloat(Property.DefenseBonusOfRank, 0.5f);
        // Defense adds to DefenseBase the rank-3 damage at multiplier 1, scaled by
        // DefenseBonusOfRank 0.5.
        Assert.Equal(5f + progression.GetDamageAtRank(3, 1f) * 0.5f, properties.GetFloat(Property.Defense), 3);

        var param = new PropertyParam(melee());
        properties.SetFloat(Property.AttackBase, 8f, param);
        properties.SetFloat(Property.AttackBonusOfAttackBaseAllTypes, 0.25f, param);
        // AttackBonus is AttackBase times the bonus fraction: 8 × 0.25 = 2.
        Assert.Equal(2f, properties.GetFloat(Property.AttackBonus, param), 3);

        properties.SetFloat(Property.ShieldPointsMultiplier, 2f);
        properties.SetFloat(Property.ShieldPointsPercentRemaining, 0.25f);
        // Remaining shield is rank-3 health × multiplier 2 × remaining fraction 0.25.
        Assert.Equal(progression.CalculateHealthByRank(3) * 2f * 0.25f, properties.GetFloat(Property.ShieldPointsRemaining), 3);
    }

    /// <summary>
    /// A weapon of rank on the player's map, whose execute skill hits for half the rank's melee
    /// damage and is of family, if one is given, with magic priority.
    /// </summary>
    static Weapon weapon(Transform prefabs, int rank, SpellFamily family = null)
    {
        Weapon prefab = new GameObject("Weapon" + rank).AddComponent<Weapon>();
        prefab.transform.SetParent(prefabs, false);
        prefab.ExecuteSkillPrototype = new GameObject("Weapon" + rank + "Skill").AddComponent<SkillPrototype>();
        // A single payload of the melee type at half damage scale, which the attack assertions
        // below depend on.
        prefab.ExecuteSkillPrototype.PayloadPrefab = new List<SkillPrototype.Payload> { new SkillPrototype.Payload { DamageTypePrefab = melee(), DamageScale = 0.5f } };
        prefab.ExecuteSkillPrototype.FamilyPrefab = family;
        prefab.ExecuteSkillPrototype.InteractPriority = Interact.Priority.Magic;
        ActorSpec spec = new ActorSpec(prefab);
        spec.Rank = rank;
        // The rank is set on the spec, so the map creates the weapon at that rank.
        return (Weapon)Player.GetPlayer(Player.Index.One).Map.CreateActor(spec);
    }

    [Fact]
    public void AnAttributeIsComputedFromItsBaseAndBonusesWheneverItIsRead()
    {
        Player player = Boot.Gauntlet(out Transform prefabs);
        ProgressionManager progression = ProgressionManager.Instance;
        // Before the child is added, AttributePower equals its base of 3.
        player.Properties.SetInt(Property.AttributePowerBase, 3);
        Assert.Equal(3, player.Properties.GetInt(Property.AttributePower));
        var ring = new Owner();
        ring.Properties.SetInt(Property.AttributePowerBonus, 2);
        player.Properties.AddChild(ring.Properties);
        player.Properties.SetInt(Property.AttributePowerBase, 5);
        // AttributePower is read as base plus child bonus: 5 + 2 = 7, although the base was
        // changed after the child was added.
        Assert.Equal(7, player.Properties.GetInt(Property.AttributePower));
        // The damage multiplier is 1 plus 7 points of power at DamagePercentPerPower percent each.
        Assert.Equal(1f + 7 * progression.DamagePercentPerPower / 100f, progression.GetAttribDamageMultiplier(player), 3);
    }

    [Fact]
    public void AWeaponReportsItsExecuteSkillsAttackWhileTheSkillIsItsChild()
    {
        Boot.Gauntlet(out Transform prefabs);
        Weapon sword = weapon(prefabs, 5);
        PropertyParam param = new PropertyParam(melee());
        // Until the execute skill is parented, the weapon has no AttackBase of its own.
        Assert.False(sword.Properties.HasProperty(Property.AttackBase, param));

        Assert.True(sword.ParentExecuteSkillProperties(true));
        // Expected value: damage at rank 5 with the weapon's attack multiplier, times the
        // payload's 0.5 scale.
        float attackBase = ProgressionManager.Instance.GetDamageAtRank(5, sword.GetAttackMultiplier()) * 0.5f;
        Assert.Equal(attackBase, sword.Properties.GetFloat(Property.AttackBase, param), 3);
        // With no bonuses present, Attack equals AttackBase.
        Assert.Equal(attackBase, sword.Properties.GetFloat(Property.Attack, param), 3);
    }

    [Fact]
    public void AStrongerWeaponComparesHigherInAttackDefenseAndHealth()
    {
        Boot.Gauntlet(out Transform prefabs);
        Weapon strong = weapon(prefabs, 5);
        Weapon weak = weapon(prefabs, 2);
        ActorPropertyCompareSummary summary = new ActorPropertyCompareSummary();
        // Compares the rank 5 and rank 2 weapons, after which each one's result can be read per
        // property.
        summary.Compare(strong, weak, PropertyComparer.CompareFlag.None);

        foreach (Property compared in new[] { Property.Attack, Property.Defense, Property.HealthMax })
        {
            PropertyDefinition definition = PropertyDefinitionManager.Instance.GetDefinition(compared);
            Assert.Equal(PropertyComparer.Comparison.Higher, summary.GetResult(strong, definition, PropertyParam.Default, PropertyParam.Default));
            Assert.Equal(PropertyComparer.Comparison.Lower, summary.GetResult(weak, definition, PropertyParam.Default, PropertyParam.Default));
        }
        // The comparison leaves the strong weapon without the skill's AttackBase.
        Assert.False(strong.Properties.HasProperty(Property.AttackBase, new PropertyParam(melee())));
    }

    [Fact]
    public void AStaffAddsItsHoldersSpellFamilyRankBonus()
    {
        Player player = Boot.Gauntlet(out Transform prefabs);
        SpellFamily fire = CombatManager.Instance.FireMagicFamilyPrefab;
        Weapon staff = weapon(prefabs, 4, fire);
        // The staff is put into general inventory slot 11, so its holder's properties apply to it.
        staff.ChangeInventoryLocation(new InventoryLocation(player.GetInventoryById(Inventory.Id.General1), 11));
        player.Properties.SetInt(Property.RankBonusSpellFamily, 2, new PropertyParam(fire));
        // The holder's bonus of 2 for the fire family lifts the staff's rank 4 to 6.
        Assert.Equal(6, staff.GetRank());
    }

    [Fact]
    public void EquipmentAddsItsRankBonusWithinTheRankLimits()
    {
        Boot.Scene();
        Equipment sword = new GameObject("Sword").AddComponent<Equipment>();
        PropertyCollection properties = sword.Properties;
        properties.SetInt(Property.RankBase, 49);
        properties.SetInt(Property.RankBonusEquipment, 5);
        // 49 + 5 = 54 is held to the rank limit of 50.
        Assert.Equal(50, properties.GetInt(Property.Rank));
    }

    [Fact]
    public void StorageKeysPackTheEnumAndParams()
    {
        Boot.Scene();
        PropertyDefinition attackBase = PropertyDefinitionManager.Instance.GetDefinition(Property.AttackBase);
        int key;
        Assert.True(PropertyDefinition.EncodeKey(attackBase, new PropertyParam(melee()), PropertyParam.Default, out key));
        // A key holds the enum in its low bits and the damage type's PropertyKey shifted left by
        // 8.
        Assert.Equal((int)Property.AttackBase | (melee().PropertyKey << 8), key);
        // Encoding fails without the damage type parameter, with an integer instead of it, or with
        // an extra second parameter.
        Assert.False(PropertyDefinition.EncodeKey(attackBase, PropertyParam.Default, PropertyParam.Default, out key));
        Assert.False(PropertyDefinition.EncodeKey(attackBase, new PropertyParam(3), PropertyParam.Default, out key));
        Assert.False(PropertyDefinition.EncodeKey(attackBase, new PropertyParam(melee()), new PropertyParam(1), out key));
    }

    [Fact]
    public void OnlySavedValuesSurviveSaveAndLoad()
    {
        Boot.Scene();
        var owner = new Owner();
        owner.Properties.SetInt(Property.Gold, 12);
        owner.Properties.SetFloat(Property.AttackBase, 3f, new PropertyParam(melee()));
        owner.Properties.SetFloat(Property.Health, 42.5f);

        var stream = new MemoryStream();
        Assert.True(owner.Properties.Transfer(new Archive(Archive.Mode.Write, stream, ArchiveComponentStore.Instance, Archive.Flag.None), false));
        stream.Position = 0;
        var loaded = new Owner();
        // The second argument is false when writing and true when reading.
        Assert.True(loaded.Properties.Transfer(new Archive(Archive.Mode.Read, stream, ArchiveComponentStore.Instance, Archive.Flag.None), true));

        Assert.Equal(12, loaded.Properties.GetInt(Property.Gold));
        Assert.Equal(42.5f, loaded.Properties.GetFloat(Property.Health));
        // Gold and Health come back, and the parameterised AttackBase is not stored.
        Assert.False(loaded.Properties.HasProperty(Property.AttackBase, new PropertyParam(melee())));
        // Loading announces two changes, the first carrying 12 and the second reading 0 through
        // Int.
        Assert.Equal(new[] { 12, 0 }, loaded.Values);
    }

    [Fact]
    public void ComparersRankTwoOwnersValues()
    {
        Boot.Scene();
        var a = new Owner();
        var b = new Owner();
        PropertyDefinition gold = PropertyDefinitionManager.Instance.GetDefinition(Property.Gold);
        PropertyComparer comparer = new GameObject("Comparer").AddComponent<PropertyComparer>();
        a.Properties.SetInt(Property.Gold, 5);
        b.Properties.SetInt(Property.Gold, 3);
        // 5 against 3 is Higher, and LowerValuesAreBetter turns the same values into Lower.
        Assert.Equal(PropertyComparer.Comparison.Higher, comparer.Compare(gold, a.Properties, b.Properties, PropertyParam.Default, PropertyParam.Default));
        comparer.LowerValuesAreBetter = true;
        Assert.Equal(PropertyComparer.Comparison.Lower, comparer.Compare(gold, a.Properties, b.Properties, PropertyParam.Default, PropertyParam.Default));
        b.Properties.SetInt(Property.Gold, 5);
        // Equal values compare Equal whichever direction is preferred.
        Assert.Equal(PropertyComparer.Comparison.Equal, comparer.Compare(gold, a.Properties, b.Properties, PropertyParam.Default, PropertyParam.Default));
    }

    [Fact]
    public void TheTesterChainComputesMaxHealthFromRankBase()
    {
        Boot.Scene();
        string log = Boot.LogOf(() =>
        {
            new GameObject("Tester").AddComponent<PropertyCollectionTester>();
            // The tester has to run for one frame before its result shows in the captured log.
            Boot.Frames(1);
        });
        // Rank 1 health plus 0.5 percent of it.
        Assert.Contains("MaxHealth=" + (ProgressionManager.Instance.CalculateHealthByRank(1) * 1.005f), log);
    }

    [Fact]
    public void QualitiesArePickedOnlyPastTheirRankAndKillCountFilters()
    {
        Boot.Scene();
        AutoQualitySet qualities = new GameObject("Qualities").AddComponent<AutoQualitySet>();
        CombatQuality veteran = new GameObject("Veteran").AddComponent<CombatQuality>();
        veteran.KillsRequiredForUse = 5;
        Quality late = new GameObject("Late").AddComponent<Quality>();
        late.RankRangeAllowedMin = 0.5f;
        qualities.Set = new List<Quality> { veteran, late };
        Agent wolf = new GameObject("Wolf").AddComponent<Agent>();
        wolf.PrefabId = "Wolf";
        var counts = new Owner().Properties;
        var rand = new System.Random(3);

        // At rank 1 with no kills, "late" is outside its rank range and "veteran" lacks kills, so
        // nothing is selected.
        Assert.Null(qualities.SelectQuality(1, rand, wolf, false, counts));
        // At RankMaxEffect, "late" passes its 0.5 rank minimum, while "veteran" still has too few
        // kills.
        Assert.Same(late, qualities.SelectQuality(ProgressionManager.Instance.RankMaxEffect, rand, wolf, false, counts));
        counts.SetInt(Property.EnemiesKilledCount, 5, new PropertyParam(wolf));
        // Once 5 wolf kills are recorded for this agent's kind, "veteran" qualifies at rank 1.
        Assert.Same(veteran, qualities.SelectQuality(1, rand, wolf, false, counts));
    }
}
