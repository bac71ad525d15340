/*
 * Fills the Value0 and Value1 tokens of localized text from two other property definitions, and
 * adds a line only when both values can be read. Both numbers get the same TooltipMultiplier, with
 * no sign, clamp or color options.
 */
using UnityEngine;
using AssemblyCSharp;

public class NumericTwoPropertyTooltip : PropertyTooltip
{
    public float TooltipMultiplier = 1.0f;
    public LocalizedText TooltipText;
    public PropertyDefinition Value0;
    public PropertyDefinition Value1;

    protected override void addTooltip(int indent, PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1,
        PropertyCollection properties, Tooltip tooltip, string tooltipTextOverride, PropertyCompareSummary propertyComparisons)
    {
        string value0String;
        string value1String;
        // The && chain stops at the first failure, so the second value is read only after the
        // first succeeds.
        if( TooltipText != null && Value0 != null && Value1 != null && getValueString( Value0, properties, out value0String ) && getValueString( Value1, properties, out value1String ) )
        {
            string textToUse = (string.IsNullOrEmpty((tooltipTextOverride))) ? TooltipText.Translate( LocalizedText.TranslateFlag.None ) : tooltipTextOverride;
            // Unlike the one-value tooltip, no colors are passed to these replacements.
            string valueString = StringConstruction.Replace(StringConstruction.Token.Value0, value0String, textToUse );
            valueString = StringConstruction.Replace(StringConstruction.Token.Value1, value1String, valueString );
            
            addPropertyTooltipLine( propertyDef, param0, param1, properties, propertyComparisons, tooltip, valueString, propertyDef.IconPrefab, true, indent);
        }
    }
    
    private bool getValueString( PropertyDefinition propertyDef, PropertyCollection properties, out string valueString )
    {
        if (propertyDef.IsIntValue())
        {
            int value;
            if (properties.TryGetInt(out value, propertyDef.Enum))
            {
                // This rounds half to even, so 3 × 0.5 = 1.5 gives 2, while 5 × 0.5 = 2.5 also
                // gives 2.
                int displayValue = System.Convert.ToInt32( value * TooltipMultiplier );
                valueString = displayValue.ToIntDisplayString(NumberExtensions.DisplayOption.None);
                return true;
            }
        }
        else if (propertyDef.IsFloatValue())
        {
            float value;
            if (properties.TryGetFloat(out value, propertyDef.Enum))
            {
                float displayValue = value * TooltipMultiplier;
                valueString= displayValue.ToFloatDisplayString(NumberExtensions.DisplayOption.None);
                return true;
            }
        }
        else if (propertyDef.IsTimeValue())
        {
            System.TimeSpan timeSpan;
            if (properties.TryGetTime(out timeSpan, propertyDef.Enum))
            {
                // no multiplier is applied to time values
                valueString = timeSpan.ToClockDisplayString();
                return true;
            }
        }
        // The out parameter must be set on every failing path.
        valueString = string.Empty;
        return false;
    }
}
