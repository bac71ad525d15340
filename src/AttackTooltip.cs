/*
 * Builds the attack line of a tooltip from a damage payload computed from the properties against
 * player one's team. It shows the total first, then each damage type from high to low with its
 * icon. The line gets a new-enchantment tag when an unenhanced damage type comes from a new affix.
 * For a weapon whose payload is enhanced, it also adds the enhanced-attack text line.
 */
using UnityEngine;
using AssemblyCSharp;

public class AttackTooltip : NumericOnePropertyTooltip
{
    public PropertyDefinition AttackEnhancedProperty;
    
    protected override void addTooltip(int indent, PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1,
        PropertyCollection properties, Tooltip tooltip, string tooltipTextOverride, PropertyCompareSummary propertyComparisons)
	{
        Team playerTeam = Player.GetPlayer(Player.Index.One).TeamPrefab;
        // The payload is freed right after AddAttackTooltip returns, so that method must not keep
        // a reference to it.
        DamagePayload payload = properties.NewDamagePayload(null, playerTeam, 1f, true);
        if (payload != null)
        {
            AddAttackTooltip( propertyDef, param0, param1, tooltip, payload, indent, properties, tooltipTextOverride, propertyComparisons );
            payload.Free();
        }
	}
    
    public void AddAttackTooltip( PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1,
        Tooltip tooltip, DamagePayload damagePayload, int indent,
        PropertyCollection propertySource, string tooltipTextOverride, PropertyCompareSummary propertyComparisons )
    {
        TooltipLine line = null;
        
        float totalDmg = damagePayload.GetDamageTotal();
        // Nothing is added when the total is zero or less, so the line stays null and the later
        // appends never run.
        if( totalDmg > 0f )
        {
            Color colorEnhanced = TooltipManager.Instance.ColorEnhancedValue;
            string text = ( string.IsNullOrEmpty( tooltipTextOverride ) )
                ? TooltipText.Translate( LocalizedText.TranslateFlag.None ) : tooltipTextOverride;
            if( !text.EndsWith( " " ) )
                text += " ";
            // The whole total takes the enhanced color when any part of the payload is enhanced.
            string value = StringConstruction.Replace( StringConstruction.Token.Value, totalDmg.ToFloatDisplayString( NumberExtensions.DisplayOption.None ), text,
                              ( damagePayload.IsEnhanced ) ? colorEnhanced : tooltip.CurrentColor, tooltip.CurrentColor );
            
            // Every later AppendText and icon call goes onto this single line.
            line = addPropertyTooltipLine( propertyDef, param0, param1, propertySource, propertyComparisons, tooltip, value, propertyDef.IconPrefab, false, indent );
        
            // Order damage high to low
            damagePayload.SortHighToLow();
            
            // Append each
            bool hasAffixContributor = false;
            Item itemOwner = propertySource.Owner as Item;
            for( int i = 0; i < damagePayload.NumDamageTypes; ++i )
            {
                DamageType damageType;
                bool isEnhanced;
                float dmg = damagePayload.GetDamage( i, out damageType, out isEnhanced );
                if( dmg > 0f )
                {
                    // Mark that we have an affix contributor, but only if this damage type isn't enhanced
                    if( isEnhanced == false && itemOwner != null && hasAffixContributor == false )
                    {
                        // The damage type is wrapped as a prefab parameter to look up its bonus
                        // entries.
                        PropertyParam baseParam = new PropertyParam( damageType );
                        if( itemOwner.IsPropertyFromNewAffix( Property.AttackBonusOfRank, baseParam, default(PropertyParam) ) ||
                            itemOwner.IsPropertyFromNewAffix( Property.AttackBonusOfAttackBaseAllTypes, baseParam, default(PropertyParam) ) )
                        {
                            hasAffixContributor = true;
                        }
                    }
                    
                    string valueString = dmg.ToFloatDisplayString( NumberExtensions.DisplayOption.None );
                    // The separator depends on the index, not on how many values were printed, so
                    // sorted damages of 10, 5 and 0 give "10     + 5".
                    if( i != 0 ) // Add some extra space to separate
                        line.AppendText("     + ");
                
                    // NOTE: Didn't want to color each value differently - just use the calc'd colors for the txt
                    string textOut = string.Format("{0}{1}{2}", ((isEnhanced) ? colorEnhanced : tooltip.CurrentColor ), valueString, tooltip.CurrentColor );
	                line.AppendText( textOut );

                    // The icon is placed at the line's current width, so it follows the value just
                    // appended.
                    line.AddPropertyIcon( damageType.PropertyIconPrefab, line.GetLocalBounds().Width() );
                }
            }

            // At most one tag is added per line, however many types qualify.
            if( hasAffixContributor == true )
            {
                line.AppendNewEnchantmentTag( BaseItem.NewAttackProperty );
            }
            
            // If the weapon is enhanced and the payload is enhanced
            // Add any descriptive text about enhanced weapons if they exist
            if( damagePayload.IsEnhanced == true &&
                propertySource.DisplayEnhancedLabelInTooltips() == true &&
                AttackEnhancedProperty != null &&
                propertySource.Owner as Weapon != null )
            {
                StaticTextPropertyTooltip enhancedTextPropTooltip = AttackEnhancedProperty.Tooltip as StaticTextPropertyTooltip;
                if( enhancedTextPropTooltip != null && enhancedTextPropTooltip.TooltipText != null )
                {
                    addPropertyTooltipLine(AttackEnhancedProperty, PropertyParam.Default, PropertyParam.Default, propertySource, propertyComparisons, tooltip, enhancedTextPropTooltip.TooltipText.Translate( LocalizedText.TranslateFlag.None ), AttackEnhancedProperty.IconPrefab, false, indent);
                }
            }
        }
    }
}
