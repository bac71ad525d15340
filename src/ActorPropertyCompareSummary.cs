/*
 * Runs property comparisons between two actors, and gives any target that is a Weapon a temporary
 * call before the compare and a matching call after it. Before comparing, each Weapon target has
 * ParentExecuteSkillProperties(true) called. Afterwards, ParentExecuteSkillProperties(false) is
 * called only on the targets where that first call returned true. The summary version keeps those
 * two flags in fields between the base class's beginCompare and endCompare hooks, so the two hooks
 * must run as a pair. The static CompareProperty does the same around a single comparer call,
 * using locals instead.
 */
using AssemblyCSharp;
using UnityEngine;

public class ActorPropertyCompareSummary : PropertyCompareSummary
{
// @cond Doxygen_Suppress
	private bool m_processedTargetA;
	private bool m_processedTargetB;
// @endcond // Doxygen_Suppress

	public override void Clear ()
	{
		m_processedTargetA = false;
		m_processedTargetB = false;
		base.Clear ();
	}

	protected override void beginCompare (IPropertyOwner targetA, IPropertyOwner targetB)
	{
		// These casts throw InvalidCastException for a non-null target that is not an Actor, so
		// this summary only accepts actor pairs.
		preProcessTargets((Actor)targetA, (Actor)targetB, out m_processedTargetA, out m_processedTargetB);
		base.beginCompare (targetA, targetB);
	}
	
	protected override void endCompare (IPropertyOwner targetA, IPropertyOwner targetB)
	{
		postProcessTargets((Actor)targetA, (Actor)targetB, m_processedTargetA, m_processedTargetB);
		base.endCompare (targetA, targetB);
	}

	private static void preProcessTargets(Actor targetA, Actor targetB, out bool processedTargetA, out bool processedTargetB)
	{
		Weapon weaponA = targetA as Weapon;
		processedTargetA = false;
		if (weaponA != null)
		{
			// Actors that are not weapons skip the call and keep the flag false, so
			// postProcessTargets leaves them alone.
			processedTargetA = weaponA.ParentExecuteSkillProperties(true);
		}
		Weapon weaponB = targetB as Weapon;
		processedTargetB = false;
		if (weaponB != null)
		{
			processedTargetB = weaponB.ParentExecuteSkillProperties(true);
		}
	}
	private static void postProcessTargets(Actor targetA, Actor targetB, bool processedTargetA, bool processedTargetB)
	{
		if (processedTargetA)
		{
			Weapon weaponA = targetA as Weapon;
			weaponA.ParentExecuteSkillProperties(false);
		}
		if (processedTargetB)
		{
			Weapon weaponB = targetB as Weapon;
			weaponB.ParentExecuteSkillProperties(false);
		}
	}
	public static PropertyComparer.Comparison CompareProperty(Actor targetA, Actor targetB, PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1, PropertyComparer.CompareFlag flags)
	{
		// Logs and returns Invalid before any weapon call is made, so no true call is left without
		// its false counterpart.
		if (targetA == null || targetB == null || propertyDef == null || propertyDef.ComparerPrefab == null)
		{
			Debug.LogErrorFormat("Invalid params for comparison of property {0}", propertyDef);
			return PropertyComparer.Comparison.Invalid;
		}
		
		bool processedTargetA;
		bool processedTargetB;
		preProcessTargets(targetA, targetB, out processedTargetA, out processedTargetB);

		PropertyComparer comparer = propertyDef.ComparerPrefab;
		PropertyComparer.Comparison result = comparer.Compare(propertyDef, targetA.Properties, targetB.Properties, param0, param1, flags);

		// Runs after the comparison whatever its result, including Invalid.
		postProcessTargets(targetA, targetB, processedTargetA, processedTargetB);
		return result;
	}
}
