/*
 * Holds a list of initial values set in the editor. FindInitialValue scans that list for an entry
 * whose definition enum matches, and can check the entry's stored params against the given ones
 * through matchParams and matchParamToDef.
 */
using UnityEngine;
using System.Collections.Generic;

//
// Serves as a design/cinema time prototype for a property collection which can provide initial values
// specified in the inspector.
//
public class PropertyCollectionPrototype : MonoBehaviour
{
	public List<AssemblyCSharp.PropertyInitialValue> InitialValues;

	/// <summary>
	/// Scans linearly and returns the first match in list order, or null when the list is null or
	/// nothing matches. With mustMatchParams false the params are ignored, and the first entry for
	/// the enum wins.
	/// </summary>
	public AssemblyCSharp.PropertyInitialValue FindInitialValue(AssemblyCSharp.Property id,
		AssemblyCSharp.PropertyParam param0=new AssemblyCSharp.PropertyParam(),
		AssemblyCSharp.PropertyParam param1=new AssemblyCSharp.PropertyParam(),
		bool mustMatchParams=true)
	{
		if (InitialValues != null)
		{
			for (int i = 0; i < InitialValues.Count; ++i)
			{
				AssemblyCSharp.PropertyInitialValue propValue = InitialValues[i];
				if (propValue.Definition.Enum == id)
				{
					if ( !mustMatchParams || matchParams(propValue, param0, param1))
					{
						return propValue;
					}
				}
			}
		}

		return null;
	}

	bool matchParams(AssemblyCSharp.PropertyInitialValue propInitValuePrefab, AssemblyCSharp.PropertyParam param0, AssemblyCSharp.PropertyParam param1)
	{
		// Only as many params as the definition declares are compared. With ParamCount 0 every
		// entry matches; with 1 only param0 is checked, so param1 may hold anything.
		if ( propInitValuePrefab.Definition.ParamCount > 0 )
		{
			AssemblyCSharp.PropertyInitialValue.ParameterValue paramPrefabValue0 = propInitValuePrefab.ParameterValues[0];
			PropertyDefinition.ParameterDefinition paramPrefabDef0 = propInitValuePrefab.Definition.ParameterDefinitions[0];
			if (! matchParamToDef(paramPrefabDef0, paramPrefabValue0, param0))
			{
				return false;
			}

			if (propInitValuePrefab.Definition.ParamCount > 1)
			{
				AssemblyCSharp.PropertyInitialValue.ParameterValue paramPrefabValue1 = propInitValuePrefab.ParameterValues[1];
				PropertyDefinition.ParameterDefinition paramPrefabDef1 = propInitValuePrefab.Definition.ParameterDefinitions[1];
				if (! matchParamToDef(paramPrefabDef1, paramPrefabValue1, param1))
				{
					return false;
				}
			}
		}

		return true;
	}

	bool matchParamToDef(PropertyDefinition.ParameterDefinition paramDef, AssemblyCSharp.PropertyInitialValue.ParameterValue paramPrefabValue, AssemblyCSharp.PropertyParam param)
	{
		// An unset caller param never matches a declared stored param, so callers must pass every
		// param the definition needs.
		if ( ! param.IsValid)
		{
			return false;
		}

		if (paramDef.ParameterType != param. ParamType)
		{
			return false;
		}

		switch (paramDef.ParameterType)
		{
			case PropertyDefinition.ParamType.Int:
			{
				if (paramPrefabValue.IntParamValue != param.Int)
				{
					return false;
				}

				break;
			}

			case PropertyDefinition.ParamType.Prefab:
			{
				// Prefab params match only when both sides refer to the same key component object.
				if (paramPrefabValue.PrefabParamValue != param.Prefab)
				{
					return false;
				}

				break;
			}

			default:
			{
				// ParamType defines only Int and Prefab, so this branch logs and rejects any other
				// value.
				Debug.LogError(string.Format("Invalid property param def type {0} for paramDef {1}", paramDef.ParameterType, paramDef));
				return false;
			}
		}

		return true;
	}
}
