/*
 * When the system is created, loads every PropertyDefinition from an AutoPropertySet into a
 * dictionary keyed by enum value; it then answers GetDefinition lookups and drives tooltip
 * building. OnSystemCreated must run before GetDefinition, which reads the dictionary that
 * OnSystemCreated creates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AssemblyCSharp;

public class PropertyDefinitionManager : MonoBehaviour, IPrefabSystem
{
	/// <summary>
	/// Resolves through Game.Instance rather than a static field of its own.
	/// </summary>
	static public PropertyDefinitionManager Instance
	{
		get { return Game.Instance.PropertyDefinitionManager; }
	}

	public AutoPropertySet PropertyDefinitions;
	public PropertyIcon TargetPropertyIconPrefab;

	Dictionary<int, PropertyDefinition> m_definitionsByEnum;

	/// <summary>
	/// Indexes definitions by enum, then logs every Property value after Invalid that has no
	/// definition.
	/// </summary>
	virtual public void OnSystemCreated()
	{
		Validate.Reference(this, PropertyDefinitions, typeof(AutoPropertySet));

		if (PropertyDefinitions == null)
		{
			Debug.LogError("Property definition manager has no property definitions");
			return;
		}

		m_definitionsByEnum = new Dictionary<int, PropertyDefinition>(PropertyDefinitions.Set.Count);

		foreach (PropertyDefinition propertyDef in PropertyDefinitions.Set)
		{
			addDefinition(propertyDef);
		}

		// Example: with four enum values this checks the indices 1, 2 and 3, casting each one to
		// Property.
		for (int i = 1; i < System.Enum.GetValues(typeof(Property)).Length;  ++i)
		{
			Property propEnum = (Property)i;
			if (GetDefinition(propEnum) == null)
			{
				Debug.LogError("Missing property definition for " + propEnum);
			}
		}
	}

	void addDefinition(PropertyDefinition propertyDef)
	{
		bool parsedEnum = false;
		try 
		{
			// EnumString is parsed against the Property enum; a string that fails to parse marks
			// the definition Invalid and leaves it out of the dictionary.
			propertyDef.Enum = (Property)System.Enum.Parse(typeof(Property), propertyDef.EnumString);
			parsedEnum = true;
		}
		catch
		{
			propertyDef.Enum = Property.Invalid;
		}

		if (parsedEnum)
		{
			try
			{
				// Dictionary.Add throws on a repeated enum, so the first definition loaded keeps
				// the slot and later duplicates are only logged.
				m_definitionsByEnum.Add((int)propertyDef.Enum, propertyDef);
			}
			catch (System.Exception exc)
			{
				Debug.LogError(string.Format("Unable to add propety def to collection. duplicate key? propertyDef={0}, key={1}, exception={2}", propertyDef, propertyDef.Enum, exc.ToString()));
			}
		}
	}

	/// <summary>
	/// Returns null for an enum with no registered definition.
	/// </summary>
	public PropertyDefinition GetDefinition(Property propertyEnum)
	{
		PropertyDefinition propertyDef;
		if (m_definitionsByEnum.TryGetValue((int)propertyEnum, out propertyDef))
		{
			return propertyDef;
		}

		return null;
	}

	public void OnTooltip(Tooltip tooltip, PropertyCollection properties, PropertyCompareSummary propertyComparisons, int indent=0)
	{
		// Walks the full set in its stored order, skips definitions without a tooltip or marked
		// TooltipIsManual, and passes default params to each tooltip.
		foreach (PropertyDefinition prop in PropertyDefinitions.Set)
		{
			if ((prop.Tooltip != null) && (!prop.TooltipIsManual))
			{
				prop.Tooltip.AddTooltip(indent, prop, PropertyParam.Default, PropertyParam.Default, properties, tooltip, string.Empty, propertyComparisons);
			}
		}
	}
}
