using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class TooltipTests
{
    static T tooltipFor<T>(Property property, string text) where T : NumericOnePropertyTooltip
    {
        PropertyDefinition definition = PropertyDefinitionManager.Instance.GetDefinition(property);
        T tooltip = definition.gameObject.AddComponent<T>();
        tooltip.TooltipText = BootScene.NewText(property + "Text", definition.transform, text);
        definition.Tooltip = tooltip;
        return tooltip;
    }

    [Fact]
    public void AnItemsTooltipListsItsPropertiesMarkedAgainstTheEquippedOneWithTheAttackByDamageType()
    {
        Boot.Scene();
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        PropertyDefinitionManager definitions = PropertyDefinitionManager.Instance;
        tooltipFor<NumericOnePropertyTooltip>(Property.AttributeStaminaBonus, "Stamina {Value}");
        definitions.GetDefinition(Property.AttributeStaminaBonus).ComparerPrefab = new GameObject("Comparer").AddComponent<PropertyComparer>();
        tooltipFor<AttackTooltip>(Property.AttackBase, "Attack");
        definitions.GetDefinition(Property.AttackBase).ComparerPrefab = new GameObject("AttackComparer").AddComponent<AttackComparer>();
        PropertyParam melee = new PropertyParam(CombatManager.Instance.AllDamageTypePrefabs[0]);
        Item item = new GameObject("Sword").AddComponent<Item>();
        Item equipped = new GameObject("Axe").AddComponent<Item>();
        item.Properties.SetInt(Property.AttributeStaminaBonus, 5);
        equipped.Properties.SetInt(Property.AttributeStaminaBonus, 3);
        item.Properties.SetFloat(Property.AttackBase, 8f, melee);
        equipped.Properties.SetFloat(Property.AttackBase, 10f, melee);

        ActorPropertyCompareSummary summary = new ActorPropertyCompareSummary();
        summary.Compare(item, equipped, PropertyComparer.CompareFlag.None);
        Tooltip tooltip = TooltipManager.Instance.CreateTooltip(new Tooltip.Settings());
        definitions.OnTooltip(tooltip, item.Properties, summary);

        Assert.Equal(PropertyComparer.Comparison.Higher, summary.GetResult(item, definitions.GetDefinition(Property.AttributeStaminaBonus), PropertyParam.Default, PropertyParam.Default));
        Assert.Equal(PropertyComparer.Comparison.Lower, summary.GetResult(item, definitions.GetDefinition(Property.AttackBase), PropertyParam.Default, PropertyParam.Default));
        Assert.Equal(PropertyComparer.Comparison.Higher, summary.GetResult(equipped, definitions.GetDefinition(Property.AttackBase), PropertyParam.Default, PropertyParam.Default));
        Assert.Equal(2, tooltip.NumLines);
        // In the definitions' order; the attack shows its melee share.
        Assert.Contains("Stamina", tooltip.GetLine(0).Text.Text);
        Assert.Contains("5", tooltip.GetLine(0).Text.Text);
        Assert.StartsWith("Attack", tooltip.GetLine(1).Text.Text);
        Assert.Contains("8", tooltip.GetLine(1).Text.Text);
    }
}

public class FloatyTests
{
    [Fact]
    public void ShrugOffWordsStackOverTheActorFloatAwayAndGoBackToThePool()
    {
        Boot.Scene();
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        Player player = Player.GetPlayer(Player.Index.One);
        DamageType melee = CombatManager.Instance.AllDamageTypePrefabs[0];
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        Actor prefab = new GameObject("Ghost").AddComponent<Actor>();
        prefab.transform.SetParent(prefabs.transform, false);
        prefab.gameObject.AddComponent<Combat>().DamageImmunities.Add(melee);
        Cell cell = player.Map.FindCellAround(player.Coord, 1, Map.FindCellFlag.IsOpen | Map.FindCellFlag.IgnoreCenter, Map.FindCellBias.Closest);
        Actor ghost = player.Map.CreateActorAtCoord(new ActorSpec(prefab), cell.Coord);

        for (int i = 0; i < 2; i++)
        {
            DamagePayload payload = CombatManager.Instance.NewPayload(player, null);
            payload.AddDamage(melee, 10f);
            ghost.Combat.DoCombat(player, null, payload, Combat.CombatFlag.None);
            payload.Free();
        }
        FloatyText[] texts = (FloatyText[])Object.FindObjectsOfType(typeof(FloatyText));
        Assert.Equal(2, texts.Length);
        Assert.All(texts, text => Assert.Contains("Immune", text.SpriteText.Text));
        // The older text was pushed up off the newer one.
        Assert.NotEqual(texts[0].transform.position.y, texts[1].transform.position.y);

        Boot.Frames(150);
        Assert.Empty((FloatyText[])Object.FindObjectsOfType(typeof(FloatyText)));
    }
}
