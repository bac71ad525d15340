/*
 * Builds tooltip lines for the properties in a PropertyCollection. AddTooltip is the entry point:
 * it lets the concrete subclass add its own lines through addTooltip, then walks the NextTooltip
 * chain so one property can pull in the tooltip of another. Subclasses build each line with
 * addPropertyTooltipLine. It adds the text to the Tooltip, puts the property icon and a higher,
 * equal or lower comparison icon before it, and may append a new-enchantment tag when the owner is
 * an Item. The subclasses differ only in the text they produce: fixed text, a quantity with an
 * optional inventory limit, or none.
 */
using UnityEngine;
using AssemblyCSharp;

public abstract class PropertyTooltip : MonoBehaviour
{
    /// <summary>
    /// Another property whose tooltip is appended after this one; it must take no params, since the
    /// chain passes PropertyParam.Default for both.
    /// </summary>
    public PropertyDefinition NextTooltip;
    /// <summary>
    /// When set, this tooltip's own lines appear only if the collection reports
    /// DisplayEnhancedLabelInTooltips; the NextTooltip chain runs either way.
    /// </summary>
    public bool IsEnhancedLabelOnly;

    public void AddTooltip(int indent, PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1, PropertyCollection properties, Tooltip tooltip, string tooltipTextOverride, PropertyCompareSummary propertyComparisons)
    {
        if(!IsEnhancedLabelOnly || properties.DisplayEnhancedLabelInTooltips())
        {
            addTooltip(indent, propertyDef, param0, param1, properties, tooltip, tooltipTextOverride, propertyComparisons);
        }
        // The next tooltip's AddTooltip follows its own NextTooltip in turn, so a chain A to B to
        // C adds A, B and C in that order at the same indent.
        if(NextTooltip != null && NextTooltip.Tooltip != null)
        {
            if(NextTooltip.ParamCount > 0)
            {
                // A property that takes params is left out of the chain with an error rather than
                // shown with default params.
                Debug.LogErrorFormat("Next tooltip property {0} has params, but only 0 param properties are supported", NextTooltip);
            }
            else
            {
                // The chained tooltip gets a null text override.
                NextTooltip.Tooltip.AddTooltip(indent, NextTooltip, PropertyParam.Default, PropertyParam.Default, properties, tooltip, null, propertyComparisons);
            }
        }
    }

    protected abstract void addTooltip(int indent, PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1, PropertyCollection properties, Tooltip tooltip, string tooltipTextOverride, PropertyCompareSummary propertyComparisons);
    
    /// <summary>
    /// Adds one line of text at the given indent and returns it so the caller can add more to it.
    /// </summary>
    protected TooltipLine addPropertyTooltipLine(PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1, 
        PropertyCollection properties, PropertyCompareSummary propertyComparisons, Tooltip tooltip, 
        string text, PropertyIcon iconPrefixPrefab, bool showNewEnchantmentTag, int indent = 0)
    {
        TooltipLine line = tooltip.AddTextLine(text, indent:indent);

        //check comparison results to get the correct icon to show before this text
        PropertyIcon comparisonIconPrefab = null;
        bool clearWidth = false;
        // With no comparison summary the line gets neither a comparison icon nor cleared width.
        if(propertyComparisons != null)
        {
            var tooltipManager = TooltipManager.Instance;
            PropertyComparer.Comparison comparisonResult = propertyComparisons.GetResult(properties.Owner, propertyDef, param0, param1);
            // Any result other than Higher, Equal or Lower leaves the comparison icon null, but
            // clearWidth is still set.
            switch(comparisonResult)
            {
                case PropertyComparer.Comparison.Higher:
                    comparisonIconPrefab = tooltipManager.PropIconCompareHigherPrefab;
                    break;
                case PropertyComparer.Comparison.Equal:
                    comparisonIconPrefab = tooltipManager.PropIconCompareEqualPrefab;
                    break;
                case PropertyComparer.Comparison.Lower:
                    comparisonIconPrefab = tooltipManager.PropIconCompareLowerPrefab;
                    break;
            }
            clearWidth = true;
        }

        // The comparison icon is attached only through the prefix, so a property without an
        // IconPrefab shows no comparison icon either.
        if(iconPrefixPrefab != null)
        {
            line.AddIconPrefix(iconPrefixPrefab, comparisonIconPrefab, clearWidth);
        }
        if(showNewEnchantmentTag)
        {
            addNewEnchantmentTag(line, properties, propertyDef.Enum, param0, param1);
        }
        return line;
    }

    /// <summary>
    /// Tags the line only when the collection's owner is an Item and that item reports the
    /// property, with these params, as coming from a new affix; other owners get no tag.
    /// </summary>
    protected virtual void addNewEnchantmentTag(TooltipLine line, PropertyCollection properties, Property propertyId, PropertyParam param0 = new PropertyParam(), PropertyParam param1 = new PropertyParam())
    {
        Item item = properties.Owner as Item;
        if (item != null && item.IsPropertyFromNewAffix(propertyId, param0, param1))
        {
            line.AppendNewEnchantmentTag();
        }
    }
}

namespace AssemblyCSharp
{
    /// <summary>
    /// This class and RankBonusActorClassTooltip add no line of their own; AddTooltip still follows
    /// their NextTooltip.
    /// </summary>
    public class RankBonusSpellFamilyTooltip : PropertyTooltip
    {
        public LocalizedText TooltipText;

        protected override void addTooltip(int indent, PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1,
            PropertyCollection properties, Tooltip tooltip, string tooltipTextOverride, PropertyCompareSummary propertyComparisons)
        {
        }
    }

    public class RankBonusActorClassTooltip : PropertyTooltip
    {
        public LocalizedText TooltipText;

        protected override void addTooltip(int indent, PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1,
            PropertyCollection properties, Tooltip tooltip, string tooltipTextOverride, PropertyCompareSummary propertyComparisons)
        {
        }
    }
}

public class StaticTextPropertyTooltip : PropertyTooltip
{
    public LocalizedText TooltipText;

    protected override void addTooltip(int indent, PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1,
        PropertyCollection properties, Tooltip tooltip, string tooltipTextOverride, PropertyCompareSummary propertyComparisons)
    {
        // Shows nothing when no text is assigned or the collection lacks the property for these
        // params.
        if(TooltipText != null && properties.HasProperty(propertyDef.Enum, param0, param1))
        {
            // Passes true so a property that comes from a new affix gets the new-enchantment tag.
            addPropertyTooltipLine(propertyDef, param0, param1, properties, propertyComparisons, tooltip, TooltipText.Translate(), propertyDef.IconPrefab, true, indent);
        }
    }
}

public class QuantityPropertyTooltip : PropertyTooltip
{
    public LocalizedText TextQuantity;
    public LocalizedText TextLimit;

    protected override void addTooltip(int indent, PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1,
        PropertyCollection properties, Tooltip tooltip, string tooltipTextOverride, PropertyCompareSummary propertyComparisons)
    {
        if (TextQuantity != null)
        {
            int quantity;
            // The quantity is read with default params whatever param0 and param1 hold; those are
            // used only for the comparison lookup.
            if (properties.TryGetInt(out quantity, propertyDef.Enum, PropertyParam.Default, PropertyParam.Default))
            {
                // The Value token in the translated quantity text is replaced by the quantity's
                // display string.
                var quantityString = StringConstruction.Replace(StringConstruction.Token.Value, quantity.ToIntDisplayString(), TextQuantity.Translate());
                Item item = properties.Owner as Item;
                // Example: an Item with InventoryLimit 20 and quantity 5 yields the quantity text
                // followed by the limit text, with 20 in it, in brackets; with a limit of 0, a
                // non-Item owner or no TextLimit only the quantity text is shown.
                if (item != null && item.InventoryLimit > 0 && TextLimit != null)
                {
                    quantityString = string.Format("{0} ({1})", quantityString, StringConstruction.Replace(StringConstruction.Token.Value, item.InventoryLimit.ToIntDisplayString(), TextLimit.Translate()));
                }// else display nothing if no limit specified
                addPropertyTooltipLine(propertyDef, param0, param1, properties, propertyComparisons, tooltip, quantityString, propertyDef.IconPrefab, false, indent);
            }
        }
    }
}
