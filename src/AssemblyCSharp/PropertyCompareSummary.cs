/*
 * Compares two property owners across every registered property definition that has a comparer,
 * and keeps the results that are not Invalid in a list for later lookup. Compare clears earlier
 * state, records both targets and calls the beginCompare hook. It then runs each definition's
 * comparer with default params and finally calls endCompare; subclasses use the hooks to prepare
 * and restore the targets. GetResult searches the list by definition and params, and reports the
 * stored result from the point of view of whichever target is asked about.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class PropertyCompareSummary
	{
		/// <summary>
		/// One stored result, always expressed from targetA's side.
		/// </summary>
		public struct PropertyComparison
		{
			public PropertyDefinition PropertyDefintion;
			public PropertyParam Param0;
			public PropertyParam Param1;
			public PropertyComparer.Comparison Comparison;
		}

// @cond Doxygen_Suppress
		private IPropertyOwner m_targetA;
		private IPropertyOwner m_targetB;
		private List<PropertyParam> m_comparedParam0s = new List<PropertyParam>(64);
// @endcond // Doxygen_Suppress
		public List<PropertyComparison> Comparisons = new List<PropertyComparison>(32);

// @cond Doxygen_Suppress
		public int Count
		{
			get { return (Comparisons.Count); }
		}
// @endcond // Doxygen_Suppress

		public virtual void Clear()
		{
			m_targetA = null;
			m_targetB = null;
			Comparisons.Clear();
			m_comparedParam0s.Clear();
		}

		private void compareProperty(IPropertyOwner targetA, IPropertyOwner targetB, PropertyDefinition propertyDef,
									 PropertyParam param0, PropertyParam param1, PropertyComparer.CompareFlag flags)
		{
			// Unlike the static Actor version this returns nothing, so bad input just leaves no
			// entry for that definition.
			if (targetA == null || targetB == null || propertyDef == null || propertyDef.ComparerPrefab == null)
			{
				Debug.LogErrorFormat("Invalid params for property compare summary");
				return;
			}
			PropertyComparer comparer = propertyDef.ComparerPrefab;
			PropertyComparer.Comparison result = comparer.Compare(propertyDef, targetA.Properties, targetB.Properties, param0, param1, flags);
			// Invalid results, such as when neither side has the property, are not stored, so
			// GetResult reaches its final Invalid return for them.
			if (result != PropertyComparer.Comparison.Invalid)
			{
				PropertyComparison comparison = new PropertyComparison();
				comparison.PropertyDefintion = propertyDef;
				comparison.Comparison = result;
				comparison.Param0 = param0;
				comparison.Param1 = param1;
				Comparisons.Add(comparison);
			}
		}

		/// <summary>
		/// Starts over with targetA against targetB: every property definition that has a
		/// comparer is compared once with default params, the comparer taking care of any damage
		/// types itself. GetResult then answers for either target.
		/// </summary>
		public void Compare(IPropertyOwner targetA, IPropertyOwner targetB, PropertyComparer.CompareFlag flags)
		{
			Clear();
			m_targetA = targetA;
			m_targetB = targetB;
			// Runs after the targets are recorded and before any comparer, so the subclass setup
			// is in effect for every definition.
			beginCompare(targetA, targetB);
			foreach (PropertyDefinition propertyDef in PropertyDefinitionManager.Instance.PropertyDefinitions.Set)
			{
				if (propertyDef.ComparerPrefab != null)
				{
					compareProperty(targetA, targetB, propertyDef, PropertyParam.Default, PropertyParam.Default, flags);
				}
			}
			endCompare(targetA, targetB);
		}

		protected virtual void beginCompare(IPropertyOwner targetA, IPropertyOwner targetB)
		{
		}

		protected virtual void endCompare(IPropertyOwner targetA, IPropertyOwner targetB)
		{
		}

		public PropertyComparer.Comparison GetResult(IPropertyOwner owner, PropertyDefinition propertyDef,
		                                             PropertyParam param0, PropertyParam param1)
		{
			// Linear scan; the first entry whose definition matches and whose two params match by
			// IsEqual decides the answer.
			for (int i = 0; i < Comparisons.Count; i++)
			{
				PropertyComparison comparison = Comparisons[i];
				if (comparison.PropertyDefintion == propertyDef && comparison.Param0.IsEqual(param0) &&
				    comparison.Param1.IsEqual(param1))
				{
					// The owner is matched by reference against the targets of the last Compare.
					if (owner == m_targetA)
					{
						return (comparison.Comparison);
					}
					else if (owner == m_targetB)
					{
						// Results are stored from A's side, so for B they are flipped: A Higher
						// means B Lower, and Equal stays Equal.
						switch (comparison.Comparison)
						{
						case PropertyComparer.Comparison.Higher:
							return PropertyComparer.Comparison.Lower;
						case PropertyComparer.Comparison.Equal:
							return PropertyComparer.Comparison.Equal;
						case PropertyComparer.Comparison.Lower:
							return PropertyComparer.Comparison.Higher;
						default:
							// Inside the switch, this continue moves the for loop on to the next
							// entry.
							continue;
						}
					}
					// Reached only when the owner is neither target; the loop keeps scanning, may
					// log again for later matches, and then returns Invalid.
					Debug.LogErrorFormat("Property owner {0} is not part of the compare summary between {1} and {2}", owner, m_targetA, m_targetB);
				}
			}

			return (PropertyComparer.Comparison.Invalid);
		}
	}
}
