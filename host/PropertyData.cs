// Stands in for the property definition prefabs of the engine's assets: the definitions the start reaches, built in code.
using System;
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Turns a table of rows into PropertyDefinition components, one GameObject each, then attaches
/// tooltips to the few definitions that show one.
/// </summary>
public static class PropertyData
{
    /// <summary>
    /// One definition: its value type, how children combine, its default and limits, whether it
    /// is saved and notifies, its formula and the formula's result (for Formula values), the kind
    /// of prefab its param is (a damage type, a modifier), if it takes one, and the comparer that
    /// compares it between two owners, if it is compared.
    /// </summary>
    struct Row
    {
        public string Name;
        public PropertyDefinition.ValueType Type;
        public PropertyDefinition.AggregationType Aggregation;
        public float Default;
        public float Min;
        public float Max;
        public bool Saved;
        public bool Notify;
        public Type Formula;
        public Type Param;
        public AssemblyCSharp.Formula.ResultType Result;
        public Type Comparer;

        /// <summary>
        /// Every argument after the value type is optional: a row names only what differs, and the
        /// rest stay false, zero, null or a Float result.
        /// </summary>
        public Row(string name, PropertyDefinition.ValueType type, PropertyDefinition.AggregationType aggregation = PropertyDefinition.AggregationType.None,
            bool saved = false, bool notify = false, float defaultValue = 0f, float min = 0f, float max = 0f, Type formula = null, Type param = null,
            AssemblyCSharp.Formula.ResultType result = AssemblyCSharp.Formula.ResultType.Float, Type comparer = null)
        {
            Name = name;
            Type = type;
            Aggregation = aggregation;
            // One Default feeds both the int and the float default, and Min and Max likewise feed
            // both pairs of limits.
            Default = defaultValue;
            Min = min;
            Max = max;
            Saved = saved;
            Notify = notify;
            Formula = formula;
            Param = param;
            Result = result;
            Comparer = comparer;
        }
    }

    /// <summary>
    /// Short aliases so each row reads as name, value type and aggregation.
    /// </summary>
    const PropertyDefinition.ValueType Int = PropertyDefinition.ValueType.Int;
    const PropertyDefinition.ValueType Float = PropertyDefinition.ValueType.Float;
    const PropertyDefinition.ValueType Bool = PropertyDefinition.ValueType.Bool;
    const PropertyDefinition.ValueType Formula = PropertyDefinition.ValueType.Formula;
    const PropertyDefinition.ValueType Prefab = PropertyDefinition.ValueType.Prefab;
    const PropertyDefinition.AggregationType Add = PropertyDefinition.AggregationType.Add;
    const AssemblyCSharp.Formula.ResultType IntResult = AssemblyCSharp.Formula.ResultType.Int;

    /// <summary>
    /// Every name must match a Property member exactly, since Build parses it; the order here is
    /// the order of the set.
    /// </summary>
    static readonly Row[] s_rows =
    {
        new Row("ActionsRestricted", Int, Add),
        new Row("AnimationsLocked", Int, Add),
        new Row("Invulnerable", Int, Add),
        new Row("ModifierCount", Int, Add),
        new Row("MovementRestricted", Int, Add),
        new Row("SkillTargetRestricted", Int, Add),
        new Row("ModifierCountByType", Int, Add, param: typeof(ModifierPrototype)),
        new Row("ModifierLastAppliedTurn", Int, param: typeof(ModifierPrototype)),
        new Row("Generation", Int, saved: true),
        new Row("SourceSkill", Prefab, saved: true),
        new Row("EnemiesKilledCount", Int, saved: true, param: typeof(Actor)),
        // A hero starts with 60 gold: enough for the inn's upgrade and the enchanting of a rank 1 item.
        new Row("Gold", Int, saved: true, notify: true, defaultValue: 60),
        new Row("Experience", Int, saved: true, notify: true),
        new Row("AwardEnemiesKilled", Bool, saved: true),
        new Row("Quantity", Int, saved: true, defaultValue: 1f),
        new Row("QuestContent", Int, saved: true),
        new Row("SpellPointsAvailable", Int, saved: true, notify: true),
        new Row("AttributePointsAvailable", Int, saved: true, notify: true),
        new Row("AttributeFinesseBase", Int, saved: true),
        new Row("AttributePowerBase", Int, saved: true),
        new Row("AttributeStaminaBase", Int, saved: true),
        new Row("AttributeFinesseBonus", Int, Add),
        new Row("AttributePowerBonus", Int, Add),
        new Row("AttributeStaminaBonus", Int, Add),
        new Row("AttributeFinesse", Formula, formula: typeof(AttributeFinesseFormula), result: IntResult),
        new Row("AttributePower", Formula, formula: typeof(AttributePowerFormula), result: IntResult),
        new Row("AttributeStamina", Formula, formula: typeof(AttributeStaminaFormula), result: IntResult),
        new Row("ChargesMaxBase", Int, saved: true),
        new Row("ChargesMaxBonus", Int, Add),
        new Row("ChargesMax", Formula, formula: typeof(ChargesMaxFormula), result: IntResult),
        new Row("SeekTargetCountBase", Int, saved: true),
        new Row("SeekTargetCountBonus", Int, Add),
        new Row("SeekTargetCount", Formula, formula: typeof(SeekTargetCountFormula), result: IntResult),
        new Row("RankBase", Int, saved: true, notify: true, defaultValue: 1f, min: 1f, max: 50f),
        new Row("RankBonusEquipment", Int, Add),
        new Row("RankBonusSpellFamily", Int, Add, param: typeof(SpellFamily)),
        new Row("Rank", Formula, formula: typeof(RankFormula), result: IntResult),
        new Row("QuestTargetIsActorName", Bool),
        new Row("Health", Float, saved: true, notify: true),
        new Row("HealthBonusOfRank", Float, Add),
        new Row("HealthBonus", Formula, formula: typeof(HealthBonusFormula)),
        new Row("HealthMax", Formula, formula: typeof(HealthMaxFormula), comparer: typeof(PropertyComparer)),
        new Row("AttackBase", Float, Add, param: typeof(DamageType)),
        new Row("AttackBonusOfRank", Float, Add, param: typeof(DamageType)),
        new Row("AttackBonusOfAttackBaseAllTypes", Float, Add, param: typeof(DamageType)),
        new Row("AttackBonus", Formula, formula: typeof(AttackBonusFormula), param: typeof(DamageType)),
        new Row("Attack", Formula, formula: typeof(AttackFormula), param: typeof(DamageType), comparer: typeof(AttackComparer)),
        new Row("DefenseBase", Float),
        new Row("DefenseBonusOfRank", Float, Add),
        new Row("DefenseBonus", Formula, formula: typeof(DefenseBonusFormula)),
        new Row("Defense", Formula, formula: typeof(DefenseFormula), comparer: typeof(PropertyComparer)),
        new Row("MagicBonusOfRank", Float, Add),
        new Row("MagicBonus", Formula, formula: typeof(MagicBonusFormula)),
        new Row("MagicMax", Formula, formula: typeof(MagicMaxFormula)),
        new Row("BlockChanceBaseOfRank", Float),
        new Row("BlockChanceBonusPercent", Float, Add),
        new Row("BlockChanceBonus", Formula, formula: typeof(BlockChanceBonusFormula)),
        new Row("BlockChance", Formula, formula: typeof(BlockChanceFormula)),
        new Row("BurningPercentOfMaxHealth", Float, Add),
        new Row("ShieldPointsMultiplier", Float, defaultValue: 1f),
        new Row("ShieldPointsPercentRemaining", Float, saved: true, defaultValue: 1f),
        new Row("ShieldPointsMax", Formula, formula: typeof(ShieldPointsMaxFormula)),
        new Row("ShieldPointsRemaining", Formula, formula: typeof(ShieldPointsRemainingFormula)),
    };

    /// <summary>
    /// The definitions, each on its own GameObject under parent, gathered in an AutoPropertySet on
    /// the holder. damageType is the sample prefab that damage-type params are checked against.
    /// </summary>
    public static AutoPropertySet Build(GameObject holder, DamageType damageType)
    {
        // One sample prefab per param kind; a row's Param must be one of these four types or the
        // lookup when building its parameter throws.
        Dictionary<Type, PropertyKeyComponent> paramSamples = new Dictionary<Type, PropertyKeyComponent>
        {
            { typeof(DamageType), damageType },
            { typeof(ModifierPrototype), new GameObject("ModifierSample").AddComponent<ModifierPrototype>() },
            { typeof(Actor), new GameObject("ActorSample").AddComponent<Actor>() },
            { typeof(SpellFamily), new GameObject("SpellFamilySample").AddComponent<SpellFamily>() },
        };
        foreach (PropertyKeyComponent sample in paramSamples.Values)
        {
            // The damage type passed in is already placed and named; the three new samples join it
            // under its parent and take their GameObject name as PrefabId, e.g. "ModifierSample".
            if (sample != damageType)
            {
                sample.transform.SetParent(damageType.transform.parent, false);
                sample.PrefabId = sample.name;
            }
        }
        // The set lives on the holder itself, the definitions on its children.
        AutoPropertySet set = holder.AddComponent<AutoPropertySet>();
        set.Set = new List<PropertyDefinition>();
        foreach (Row row in s_rows)
        {
            // Each definition's GameObject takes the row's name and is parented without keeping
            // world position.
            GameObject gameObject = new GameObject(row.Name);
            gameObject.transform.SetParent(holder.transform, false);
            PropertyDefinition definition = gameObject.AddComponent<PropertyDefinition>();
            definition.EnumString = row.Name;
            // Enum.Parse throws ArgumentException if a row's name has no Property member.
            definition.Enum = (Property)Enum.Parse(typeof(Property), row.Name);
            definition.PropertyValueType = row.Type;
            definition.Aggregation = row.Aggregation;
            definition.Saved = row.Saved;
            definition.NotifyListeners = row.Notify;
            // The int copies truncate: Gold's 60 gives 60 and 60f, RankBase's limits 1 and 50 give
            // IntMin 1 and IntMax 50, and a fractional default such as 0.5 would give int 0.
            definition.DefaultIntValue = (int)row.Default;
            definition.DefaultFloatValue = row.Default;
            definition.IntMin = (int)row.Min;
            definition.IntMax = (int)row.Max;
            definition.FloatMin = row.Min;
            definition.FloatMax = row.Max;
            if (row.Formula != null)
            {
                // The formula component sits on the definition's own GameObject; the attribute,
                // charge, seek and rank formulas return Int, the rest keep Float.
                definition.DefaultFormulaValue = (Formula)gameObject.AddComponent(row.Formula);
                definition.DefaultFormulaValue.Result = row.Result;
            }
            if (row.Comparer != null)
            {
                // The cast requires the row's comparer type, AttackComparer included, to be a
                // PropertyComparer; otherwise it throws InvalidCastException.
                definition.ComparerPrefab = (PropertyComparer)gameObject.AddComponent(row.Comparer);
            }
            // The list is made for every definition, so it is empty rather than null when the row
            // takes no param, and ParamCount is then left as it was.
            definition.ParameterDefinitions = new List<PropertyDefinition.ParameterDefinition>();
            if (row.Param != null)
            {
                definition.ParamCount = 1;
                PropertyDefinition.ParameterDefinition parameter = new PropertyDefinition.ParameterDefinition();
                parameter.ParameterType = PropertyDefinition.ParamType.Prefab;
                // The single parameter is a prefab param whose value is the sample for its kind,
                // e.g. the melee damage type for Attack.
                parameter.PrefabParamValue = paramSamples[row.Param];
                definition.ParameterDefinitions.Add(parameter);
            }
            set.Set.Add(definition);
        }
        // Tooltips come last because they look definitions up in the finished set.
        tooltips(set, holder.transform);
        return set;
    }

    /// <summary>
    /// The tooltip writers of the definitions an item or a building shows, with their texts; the
    /// attack and defense lines have an icon, which a comparison stands before. The health and
    /// defense bonuses of rank are only written where they are asked for, as a building's details.
    /// </summary>
    static void tooltips(AutoPropertySet set, Transform texts)
    {
        // tooltip returns the definition, not the tooltip, so IconPrefab here and TooltipIsManual
        // below are set on the definition; the icons sit under texts with the tooltip texts.
        tooltip<AttackTooltip>(set, Property.Attack, "Attack {Value}:", texts).IconPrefab = Icon("AttackIcon", texts);
        tooltip<DefenseTooltip>(set, Property.Defense, "Defense {Value}", texts).IconPrefab = Icon("DefenseIcon", texts);
        tooltip<NumericOnePropertyTooltip>(set, Property.Rank, "Rank {Value}", texts);
        tooltip<NumericOnePropertyTooltip>(set, Property.HealthBonusOfRank, "Health bonus +{Value}", texts).TooltipIsManual = true;
        tooltip<NumericOnePropertyTooltip>(set, Property.DefenseBonusOfRank, "Defense bonus +{Value}", texts).TooltipIsManual = true;
        PropertyDefinition health = find(set, Property.HealthMax);
        // Health max gets a two-value tooltip instead: Value0 is the current Health definition and
        // Value1 HealthMax itself, in the order of the two placeholders.
        NumericTwoPropertyTooltip healthTooltip = health.gameObject.AddComponent<NumericTwoPropertyTooltip>();
        healthTooltip.TooltipText = BootScene.NewText("HealthMaxTooltip", texts, "Health {Value0}/{Value1}");
        healthTooltip.Value0 = find(set, Property.Health);
        healthTooltip.Value1 = health;
        health.Tooltip = healthTooltip;
    }

    static PropertyDefinition tooltip<T>(AutoPropertySet set, Property property, string text, Transform texts) where T : NumericOnePropertyTooltip
    {
        // find returns null for a property absent from the rows, and the next line would then
        // throw, so every property passed here must have a row.
        PropertyDefinition definition = find(set, property);
        T tooltip = definition.gameObject.AddComponent<T>();
        // The text object is named from the property, e.g. "RankTooltip" for Property.Rank.
        tooltip.TooltipText = BootScene.NewText(property + "Tooltip", texts, text);
        definition.Tooltip = tooltip;
        return definition;
    }

    internal static PropertyDefinition find(AutoPropertySet set, Property property)
    {
        // A linear search in set order that returns the first definition whose Enum matches, or
        // null when none does.
        foreach (PropertyDefinition definition in set.Set)
        {
            if (definition.Enum == property)
            {
                return definition;
            }
        }
        return null;
    }

    /// <summary>
    /// A tooltip's icon, a sprite half a unit square.
    /// </summary>
    public static PropertyIcon Icon(string name, Transform parent)
    {
        PropertyIcon icon = PanelData.part<PropertyIcon>(name, parent);
        // The sprite is a child named Icon at the icon's origin.
        icon.Icon = PanelData.sprite("Icon", icon.transform, 0f, 0f, 0.5f, 0.5f);
        return icon;
    }
}
