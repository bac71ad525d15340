/*
 * Comparer for float properties that divides each side's value by that collection's int under
 * TurnMultiplePropertyDef before the values are compared.
 */
using System;
using AssemblyCSharp;
using UnityEngine;

public class TurnMultipleComparer : PropertyComparer
{
	public PropertyDefinition TurnMultiplePropertyDef;

	protected override bool getIntValue(ref int intValue, PropertyCollection collection,
	                                    PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1,
	                                    CompareFlag flags)
	{
		Debug.LogErrorFormat("Int turn multiple comparision not supported for Property {0}", propertyDef);
		// Int properties are logged as unsupported but still compared by the base path, without
		// division.
		return base.getIntValue(ref intValue, collection, propertyDef, param0, param1, flags);
	}
	
	protected override bool getFloatValue(ref float floatValue, PropertyCollection collection,
	                                      PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1,
	                                      CompareFlag flags)
	{
		// The base fetch has already applied RoundFloatsToInt, so division happens after rounding:
		// 12.4 becomes 12, then a multiple of 5 gives 2.4, which is not rounded again.
		bool result = base.getFloatValue(ref floatValue, collection, propertyDef, param0, param1, flags);

		if (TurnMultiplePropertyDef != null)
		{
			int turnMultiple;
			if (collection.TryGetInt(out turnMultiple, TurnMultiplePropertyDef.Enum))
			{
				// A missing or zero multiple leaves the value unchanged, and the found flag never
				// depends on it.
				if (turnMultiple != 0)
				{
					floatValue = floatValue / turnMultiple;
				}
			}
		}
		
		return (result);
	}
}
