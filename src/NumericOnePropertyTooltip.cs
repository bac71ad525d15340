/*
 * Writes one property's value into the Value token of localized text. The value is read as an int,
 * float or time according to its definition. Numbers are scaled by TooltipMultiplier and an
 * optional team damage multiplier, may be pushed away from zero, may be clamped, and are formatted
 * with optional sign and percentage. The value takes the enhanced color when a set marker property
 * is present.
 */
#pragma warning disable 0618
using System;
using UnityEngine;
using AssemblyCSharp;

public class NumericOnePropertyTooltip : PropertyTooltip
{
    public float TooltipMultiplier = 1.0f;
    public Team TooltipMultiplierUsingTeamDamage;
    public LocalizedText TooltipText;
    
    public bool ShowValueSign = false;
    public bool ShowAsPercentage = false;
    public bool ClampFinalValue = false;
    public float ClampMin;
    public float ClampMax;
    
    public bool ColorizeWhenEnhanced;
    public PropertyDefinition EnhancedIfPresent;
    
    protected virtual Color getValueColor(PropertyCollection properties, PropertyParam param0, PropertyParam param1, Tooltip tooltip)
    {
        // The enhanced color needs all three conditions, and the marker is looked up with the same
        // two parameters.
        if (ColorizeWhenEnhanced && EnhancedIfPresent != null &&
            properties.HasProperty(EnhancedIfPresent.Enum, param0, param1))
            return TooltipManager.Instance.ColorEnhancedValue;
        return tooltip.CurrentColor;
    }
    
    private float calculateDisplayValue(float value, PropertyDefinition propertyDef, PropertyCollection properties)
    {
        // For example, a TooltipMultiplier of 100 and a value of 0.004 give 0.4, which the step
        // below turns into 1.
        float val = TooltipMultiplier*value;
        if ( TooltipMultiplierUsingTeamDamage != null )
        {
            val *= TooltipMultiplierUsingTeamDamage.DamageMultiplier;
        }

        // Round up to display +1% HP/MP per sec
        if (propertyDef.FloatAsIntAvoidZero)
        {
            // Zero falls into the first branch and becomes 1, never -1. A value of -0.3 becomes
            // -1, and 0.7 is left as it is.
            if (val>=0.0f && val <= 0.5f)
                val = 1f;
            else if (val <= 0f && val >= -0.5f)
                val = -1f;
        }
        return val;
    }
    
    public string GetValueAsString(PropertyDefinition propertyDef, PropertyCollection properties)
    {
        string valueString = string.Empty;
        NumberExtensions.DisplayOption displayOption = NumberExtensions.DisplayOption.None;
        if (ShowValueSign)
            displayOption |= NumberExtensions.DisplayOption.ShowSign;
        if (ShowAsPercentage)
            displayOption |= NumberExtensions.DisplayOption.Percentage;
        
        if (propertyDef.IsIntValue())
        {
            int value;
            if (properties.TryGetInt(out value, propertyDef.Enum))
            {
                // Convert.ToInt32 rounds half to even, so 2.5 gives 2 and 3.5 gives 4. Clamping
                // happens after rounding, and the clamp bounds are truncated to ints.
                int displayValue = Convert.ToInt32(calculateDisplayValue(value, propertyDef, properties));
                if (ClampFinalValue)
                    displayValue = Mathf.Clamp(displayValue, (int)ClampMin, (int)ClampMax);

                valueString = displayValue.ToIntDisplayString(displayOption);
            }
        }
        else if (propertyDef.IsFloatValue())
        {
            float value;
            if (properties.TryGetFloat(out value, propertyDef.Enum))
            {
                float displayValue = calculateDisplayValue(value, propertyDef, properties);
                if (ClampFinalValue)
                    displayValue = Mathf.Clamp(displayValue, ClampMin, ClampMax);

                valueString= displayValue.ToFloatDisplayString(displayOption);
            }
        }
        else if (propertyDef.IsTimeValue())
        {
            TimeSpan timeSpan;
            if (properties.TryGetTime(out timeSpan, propertyDef.Enum))
            {
                // no multiplier is applied to time values
                valueString = timeSpan.ToClockDisplayString();
            }
        }

        // The result is empty when the definition is not int, float or time, or when the property
        // is missing.
        return valueString;
    }
    
    protected override void addTooltip(int indent, PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1,
            PropertyCollection properties, Tooltip tooltip, string tooltipTextOverride, PropertyCompareSummary propertyComparisons)
    {
        // Without TooltipText nothing is added, even when an override string is given.
        if ( TooltipText != null )
        {
            string textToUse = (string.IsNullOrEmpty((tooltipTextOverride))) ? TooltipText.Translate( LocalizedText.TranslateFlag.None ) : tooltipTextOverride;
            Color defaultColor = tooltip.CurrentColor;
            Color valueColor = getValueColor( properties, param0, param1, tooltip );
            string valueString = GetValueAsString( propertyDef, properties );
            
            // A missing value adds no line at all, rather than leaving the token unreplaced.
            if (!string.IsNullOrEmpty(valueString))
            {
                textToUse = StringConstruction.Replace(StringConstruction.Token.Value, valueString, textToUse, valueColor, defaultColor );
                
                addPropertyTooltipLine( propertyDef, param0, param1, properties, propertyComparisons, tooltip, textToUse, propertyDef.IconPrefab, true, indent);
            }
        }
    }
}
