/*
 * Base comparer, attached as a Unity component, that decides whether collection A's value of a
 * property is higher than, equal to or lower than B's. Compare validates the definition and calls
 * doCompare, which picks the int, float or time path from the definition. Both values are fetched
 * through overridable getters that apply flag-driven preprocessing, and compareValue turns
 * presence and ordering into a Comparison. Subclasses change how values are fetched, preprocessed
 * or given icons, and the optional callback receives both values and the icon.
 */
using UnityEngine;
using System;
using AssemblyCSharp;

public class PropertyComparer : MonoBehaviour
{
	/// <summary>
	/// When set, a property present on only one side yields Invalid instead of a win for that side.
	/// </summary>
	public bool RequiredInBoth = false;

	/// <summary>
	/// Flips every ordering, including the case where one side has the property and the other does
	/// not.
	/// </summary>
	public bool LowerValuesAreBetter = false;

	public bool HasMeaningfulDefaultParam0Compare = false;

	public enum Comparison
	{
		/// <summary>
		/// First member, so a default Comparison is Invalid.
		/// </summary>
		Invalid,
		Lower,
		Equal,
		Higher,
	}

	public delegate void ResultCallback(PropertyDefinition propertyDef, bool aHasProperty, bool bHasProperty, Comparison comparison,
	                                    PropertyCollection.PropertyValue valueA, PropertyCollection.PropertyValue valueB,
	                                    PropertyIcon propertyIconPrefab);

	[Flags]
	public enum CompareFlag
	{
		None = 0,
		RoundFloatsToInt = 1,
		DefaultParamsOnlyWhenPossible = 2,
	}

// @cond Doxygen_Suppress
	protected Comparison compareValue(bool hasA, IComparable a, bool hasB, IComparable b)
	{
		// Presence outranks value: if A has the property and B does not, the result is 1 whatever
		// the numbers are.
		int result = 0;
		if (hasA && !hasB)
		{
			result = 1;
		}
		else if (!hasA && hasB)
		{
			result = -1;
		}
		else if (!hasA && !hasB)
		{
			result = 0;
		}
		else
		{
			result = a.CompareTo(b);
		}

		if (LowerValuesAreBetter)
		{
			// Example: 3 against 5 gives a negative result, which means Lower; with this flag it
			// is negated and becomes Higher.
			result = -result;
		}

		if (result == 0)
		{
			return Comparison.Equal;
		}
		if (result < 0)
		{
			return Comparison.Lower;
		}
		return Comparison.Higher;
	}
// @endcond // Doxygen_Suppress

	public virtual Comparison Compare(PropertyDefinition propertyDef, PropertyCollection collectionA, PropertyCollection collectionB,
		PropertyParam param0, PropertyParam param1, CompareFlag flags = CompareFlag.None, ResultCallback callback = null)
	{
		if (propertyDef == null)
		{
			Debug.LogError("Property def required" + this);
			return Comparison.Invalid;
		}
		return doCompare(propertyDef, collectionA, collectionB, param0, param1, callback, flags);
	}

	protected virtual PropertyIcon getPropertyIconPrefab (PropertyDefinition propertyDef,
	                                                      PropertyParam param0, PropertyParam param1)
	{
		if (propertyDef.IconSummaryPrefab != null)
		{
			return (propertyDef.IconSummaryPrefab);
		}
		return (propertyDef.IconPrefab);
	}
	
	protected virtual bool getIntValue(ref int intValue, PropertyCollection collection, PropertyDefinition propertyDef,
	                                   PropertyParam param0, PropertyParam param1, CompareFlag flags)
	{
		bool result = collection.TryGetInt(out intValue, propertyDef.Enum, param0, param1);
		// The base int hook does nothing, so ints are never rounded.
		preProcessIntValue(ref intValue, flags);
		return (result);
	}
	
	protected virtual bool getFloatValue(ref float floatValue, PropertyCollection collection, PropertyDefinition propertyDef,
	                                     PropertyParam param0, PropertyParam param1, CompareFlag flags)
	{
		bool result = collection.TryGetFloat(out floatValue, propertyDef.Enum, param0, param1);
		preProcessFloatValue(ref floatValue, flags);
		return (result);
	}

	protected virtual void preProcessIntValue(ref int intValue, CompareFlag flags)
	{
	}
	
	protected virtual void preProcessFloatValue(ref float floatValue, CompareFlag flags)
	{
		if ((flags & CompareFlag.RoundFloatsToInt) != CompareFlag.None)
		{
			// Example: 2.6 becomes 3; this applies whether or not the value was found.
			floatValue = Mathf.RoundToInt(floatValue);
		}
	}

	protected Comparison doCompare(PropertyDefinition propertyDef, PropertyCollection collectionA, PropertyCollection collectionB,
			 PropertyParam param0, PropertyParam param1, ResultCallback callback, CompareFlag flags)
	{
		if (propertyDef == null)
		{
			Debug.LogError("Property def required" + this);
			return Comparison.Invalid;
		}
		if (collectionA == null)
		{
			Debug.LogError("Collection a is required " + this);
			return Comparison.Invalid;
		}
		if (collectionB == null)
		{
			Debug.LogError("Collection b is required " + this);
			return Comparison.Invalid;
		}

		bool hasA = false;
		bool hasB = false;
		PropertyCollection.PropertyValue valueA;
		PropertyCollection.PropertyValue valueB;
		valueA = new PropertyCollection.PropertyValue();
		valueB = new PropertyCollection.PropertyValue();
		Comparison result = Comparison.Invalid;
		
		// The definition's value kind picks the path; a definition with none of the three kinds
		// leaves both flags false and returns Invalid below.
		if (propertyDef.IsIntValue())
		{
			hasA = getIntValue(ref valueA.Int, collectionA, propertyDef, param0, param1, flags);
			hasB = getIntValue(ref valueB.Int, collectionB, propertyDef, param0, param1, flags);
			// With neither side found, result stays Invalid and is returned below.
			if (hasA || hasB)
			{
				result = compareValue(hasA, valueA.Int, hasB, valueB.Int);
			}
		}
		else if (propertyDef.IsFloatValue())
		{
			hasA = getFloatValue(ref valueA.Float, collectionA, propertyDef, param0, param1, flags);
			hasB = getFloatValue(ref valueB.Float, collectionB, propertyDef, param0, param1, flags);
			if (hasA || hasB)
			{
				result = compareValue(hasA, valueA.Float, hasB, valueB.Float);
			}
		}
		else if (propertyDef.IsTimeValue())
		{
			TimeSpan timeValueA;
			TimeSpan timeValueB;
			// Time values skip the getters, so neither the flags nor the subclass hooks touch
			// them.
			hasA = collectionA.TryGetTime(out timeValueA, propertyDef.Enum, param0, param1);
			hasB = collectionB.TryGetTime(out timeValueB, propertyDef.Enum, param0, param1);
			valueA.Time = timeValueA;
			valueB.Time = timeValueB;
			if (hasA || hasB)
			{
				result = compareValue(hasA, valueA.Time, hasB, valueB.Time);
			}
		}
		else
		{
			Debug.LogError("Trying to compare properties that don't have an obvious comparison " + propertyDef);
		}
		
		if (!hasA && !hasB)
		{
			return Comparison.Invalid;
		}
		// Checked after comparing, so a result is discarded when only one side had a value.
		if (RequiredInBoth)
		{
			if (!hasA || !hasB)
			{
				return Comparison.Invalid;
			}
		}

		// The icon is fetched even when there is no callback.
		PropertyIcon propertyIconPrefab = getPropertyIconPrefab(propertyDef, param0, param1);
		if (callback != null)
		{
			// Only reached when at least one value was found, so the callback never receives
			// Invalid.
			callback(propertyDef, hasA, hasB, result, valueA, valueB, propertyIconPrefab);
		}
		return result;
	}
}
