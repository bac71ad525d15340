/*
 * Adds a new-enchantment tag to a defense line when the owner is an Item whose DefenseBonusOfRank
 * entry for these parameters comes from a new affix.
 */
#pragma warning disable 0618
using UnityEngine;
using AssemblyCSharp;

public class DefenseTooltip : NumericOnePropertyTooltip
{
    protected override void addNewEnchantmentTag( TooltipLine line, PropertyCollection properties, Property propertyId, PropertyParam param0, PropertyParam param1)
    {
        Item itemOwner = properties.Owner as Item;
        if( itemOwner != null && itemOwner.IsPropertyFromNewAffix( Property.DefenseBonusOfRank, param0, param1 ) )
        {
            line.AppendNewEnchantmentTag( 1 );
        }
    }
}
