/*
 * Holds one configured starting value for a property definition (bool, int, float, time or
 * prefab), with an optional min/max range and up to two parameters, and writes it into a
 * PropertyCollection. Instance picks a range multiplier, validates, builds the params and then
 * calls the setter that matches the definition's value type. RemoveFrom builds the same params to
 * remove the entry. A PropertyKeyComponent gets its int key from its group through the manager,
 * and the group assigns keys on first request and keeps lookup maps in both directions.
 */
#pragma warning disable 0618
using System;
using System.Collections.Generic;

namespace AssemblyCSharp
{
[Serializable]
public partial class PropertyInitialValue
{
	/// <summary>
	/// Passing this as existingRangeMultiplier to Instance makes it roll a new multiplier instead
	/// of reusing one.
	/// </summary>
	public const float RangeMultiplierInvalid = -1.0f;
	
    public PropertyDefinition Definition;
    public bool BoolValue;
    /// <summary>
    /// Used alone when RangedValue is false, and as the low end of the range when it is true.
    /// </summary>
    public int IntValueMin;
    public float FloatValueMin;
    public PropertyKeyComponent PrefabValue;

    public bool RangedValue; 
    public int IntValueMax;
    public float FloatValueMax;
    
    [Serializable]
    public class ParameterValue
    {
        public int IntParamValue;
        public PropertyKeyComponent PrefabParamValue;
    }
    
    /// <summary>
    /// Matched by index to Definition.ParameterDefinitions, and isValid requires one entry per
    /// parameter when ParamCount is above zero.
    /// </summary>
    public List<ParameterValue> ParameterValues;

    /// <summary>
    /// Kept in FloatValueMin as seconds, and the double-to-float conversion loses precision on long
    /// spans.
    /// </summary>
    public TimeSpan TimeValueMin
    {
        get { return TimeSpan.FromSeconds(FloatValueMin); }
        set { FloatValueMin = Convert.ToSingle(value.TotalSeconds); }
    }

    public TimeSpan TimeValueMax
    {
        get { return TimeSpan.FromSeconds(FloatValueMax); }
        set { FloatValueMax = Convert.ToSingle(value.TotalSeconds); }
    }

    public override string ToString()
    {
        return string.Format("InitValue.PropDef={0}", Definition);
    }

    /// <summary>
    /// Fails on a missing definition, a parameter count mismatch or a null prefab parameter, but
    /// int parameters are not checked.
    /// </summary>
    private bool isValid()
    {
        // Check out everything to make sure it's ok.
        if (Definition == null)
            return false;

        if (Definition.ParamCount > 0)
        {
            if (ParameterValues == null || Definition.ParamCount != ParameterValues.Count)
                return false;
        }

        for (int paramIndex = 0; paramIndex < Definition.ParamCount; ++paramIndex)
        {
            PropertyDefinition.ParameterDefinition paramDef = Definition.ParameterDefinitions[paramIndex];
            if (paramDef.ParameterType == PropertyDefinition.ParamType.Prefab)
            {
                ParameterValue value = ParameterValues[paramIndex];
                if (value.PrefabParamValue == null)
                    return false;
            }
        }

        return true;
    }

	/// <summary>
	/// Only the first two parameters become params, and any not present stay default. Definition
	/// must be set and ParameterValues must hold those entries, because buildParam indexes the list
	/// directly.
	/// </summary>
	public void BuildParams(out PropertyParam param0, out PropertyParam param1)
	{
		param0 = default(PropertyParam);
		param1 = default(PropertyParam);
		
        if (Definition.ParamCount > 0)
        {
            buildParam(0, out param0);
        }

        if (Definition.ParamCount > 1)
        {
            buildParam(1, out param1);
        }
	}
	
    public bool GetValueBool()
    {
        if (Definition.PropertyValueType != PropertyDefinition.ValueType.Bool)
        {
            UnityEngine.Debug.LogError("Property initial value is not a bool" + this);
            return false;
        }
        return BoolValue;
    }

    /// <summary>
    /// The cast truncates, so min 10, max 20 and multiplier 0.55 give (int)5.5 + 10 = 15. Max is
    /// reached only at a multiplier of 1, which a rolled NextDouble value never reaches.
    /// </summary>
    public int GetValueInt(float rangeMultiplier)
    {
        if (Definition.PropertyValueType != PropertyDefinition.ValueType.Int)
        {
            UnityEngine.Debug.LogError("Property initial value is not an int " + this);
            return 0;
        }
        if (RangedValue)
            return (int)(rangeMultiplier * (IntValueMax - IntValueMin)) + IntValueMin;
        return IntValueMin;
    }

    /// <summary>
    /// Linear, so min 1, max 3 and multiplier 0.5 give 2.
    /// </summary>
    public float GetValueFloat(float rangeMultiplier)
    {
        if (Definition.PropertyValueType != PropertyDefinition.ValueType.Float)
        {
            UnityEngine.Debug.LogError("Property initial value is not a float " + this);
            return 0;
        }
        if (RangedValue)
            return rangeMultiplier * (FloatValueMax - FloatValueMin) + FloatValueMin;
        return FloatValueMin;
    }

    public TimeSpan GetValueTime(float rangeMultiplier)
    {
        if (Definition.PropertyValueType != PropertyDefinition.ValueType.Time)
        {
            UnityEngine.Debug.LogError("Property initial value is not a time value " + this);
            return new TimeSpan();
        }
        TimeSpan min = TimeValueMin;
        // Interpolates in double seconds, so min 2s, max 6s and multiplier 0.25 give 3s.
        if (RangedValue)
            return TimeSpan.FromSeconds(((TimeValueMax.TotalSeconds - min.TotalSeconds) * rangeMultiplier) + min.TotalSeconds);
        
        return min;
    }

    public PropertyKeyComponent GetValuePrefab()
    {
        if (Definition.PropertyValueType != PropertyDefinition.ValueType.Prefab)
        {
            UnityEngine.Debug.LogError("Property initial value is not a prefab value " + this);
            return null;
        }
        return PrefabValue;
    }

    public bool RemoveFrom(PropertyCollection properties)
    {
        if (properties == null)
        {
            UnityEngine.Debug.LogError("Invalid property collection");
            return false;
        }
        PropertyParam param0;
        PropertyParam param1;
        BuildParams(out param0, out param1);
        return properties.Remove(Definition.Enum, param0, param1);
    }

    /// <summary>
    /// Reusing existingRangeMultiplier lets several values share one roll, and
    /// rolledRangeMultiplier hands the value back for that. It is set before validation, so it is
    /// filled in even when the method returns false.
    /// </summary>
    public bool Instance(PropertyCollection properties, System.Random rand, out float rolledRangeMultiplier, float existingRangeMultiplier)
    {
        rolledRangeMultiplier = existingRangeMultiplier;
        
        // Exact comparison is reliable because callers pass the same constant back.
        if (rolledRangeMultiplier == RangeMultiplierInvalid)
        {
            if (rand == null)
            {
                UnityEngine.Debug.LogError("Rand object required to roll range for prop init value " + this);
                return false;
            }
            
	        rolledRangeMultiplier = (float)rand.NextDouble();
        }
	
        if (!isValid())
            return false;

        PropertyParam param0;
        PropertyParam param1;
        BuildParams(out param0, out param1);

        // Instance the value into properties
        switch (Definition.PropertyValueType)
        {
            case PropertyDefinition.ValueType.Bool:
                return properties.SetBool(Definition.Enum, GetValueBool(), param0, param1);

            case PropertyDefinition.ValueType.Int:
                return properties.SetInt(Definition.Enum, GetValueInt(rolledRangeMultiplier), param0, param1);

            case PropertyDefinition.ValueType.Float:
                return properties.SetFloat(Definition.Enum, GetValueFloat(rolledRangeMultiplier), param0, param1);

            case PropertyDefinition.ValueType.Time:
                return properties.SetTime(Definition.Enum, GetValueTime(rolledRangeMultiplier), param0, param1);

            case PropertyDefinition.ValueType.Prefab:
                return properties.SetPrefab(Definition.Enum, GetValuePrefab(), param0, param1);
        }
        // A value type without a case here writes nothing and still reports success.
        return true;
    }

    /// <summary>
    /// The param at paramIndex, typed by its parameter definition: an int or a prefab.
    /// </summary>
    private void buildParam(int paramIndex, out PropertyParam param)
    {
        // Any parameter type other than Prefab is built from IntParamValue.
        ParameterValue value = ParameterValues[paramIndex];
        if (Definition.ParameterDefinitions[paramIndex].ParameterType == PropertyDefinition.ParamType.Prefab)
        {
            param = new PropertyParam(value.PrefabParamValue);
        }
        else
        {
            param = new PropertyParam(value.IntParamValue);
        }
    }
}

// A component that has an archive prefab and a property key that identifies it for reverse lookup.
public class PropertyKeyComponent : ArchivePrefabComponent
{
    /// <summary>
    /// Subclasses override this to pick their group, and the base gives Invalid, which is group 0.
    /// </summary>
    public virtual PropertyKeyComponentGroup.Enum PropertyGroupEnum
    {
        get { return PropertyKeyComponentGroup.Enum.Invalid; }
    }
    
    public PropertyKeyComponentGroup PropertyGroup
    {
        // Goes through the manager on each access, and the manager creates the group the first
        // time it is asked for it.
        get { return PropertyKeyComponentManager.Instance.GetGroup(this); }
    }

    public int PropertyKey
    {
        get{ return PropertyGroup.GetKey(this); }
    }
}

public class PropertyKeyComponentGroup
{
    /// <summary>
    /// Each value's number is the group part of an encoded key and the manager's array index, so
    /// reordering members changes every key. NumGroups counts the groups.
    /// </summary>
    public enum Enum
    {
        Invalid = 0,
        Skill,
        DamageType,
        Affix,
        Modifier,
        SkillFamily,
        ActorClass,
        BuildableProxy,
        Actor,
        InventoryPrototype,
        Quality,
        JournalEntry,
        QuestPrototype,
        DialogPrototype,
        LootTable,		
        LevelChain,	
        NumGroups,
    }
    
    public PropertyKeyComponentGroup( Enum groupEnum ) 
    {
        GroupEnum = groupEnum;
    }
    public Enum GroupEnum { get; private set; }
    
    /// <summary>
    /// On the first request for a component, it takes the next id and stores the key both ways, and
    /// later requests return that stored key. For example, the first DamageType component (group 2)
    /// gets id 1, so its key is (2 &lt;&lt; 8) | 1 = 513.
    /// </summary>
    public int GetKey( PropertyKeyComponent component )
    {
        int propertyKey = 0;
        bool foundKey = m_propertyKeysByComponentPrefab.TryGetValue( component, out propertyKey );
        
        if( foundKey == false )
        {
            int nextId = m_nextId++;
            propertyKey = PropertyKeyComponentManager.EncodeKey( GroupEnum, nextId );

            m_componentPrefabsByPropertyKey.Add( propertyKey, component );
            m_propertyKeysByComponentPrefab.Add( component, propertyKey );
        }
        
        return propertyKey;
    }
    
    /// <summary>
    /// Finds only keys that GetKey has already handed out, and returns null for any other key.
    /// </summary>
    public PropertyKeyComponent LookupComponentByPropertyKey( int propertyKey )
    {
        PropertyKeyComponent component;
        bool foundComponent = m_componentPrefabsByPropertyKey.TryGetValue( propertyKey, out component );
        if( foundComponent == true )
            return component;
        return null;
    }
    
    /// <summary>
    /// Starts at 1, so id 0 is never used in keys.
    /// </summary>
    private int m_nextId = 1;
    private Dictionary< int, PropertyKeyComponent > m_componentPrefabsByPropertyKey = new Dictionary< int, PropertyKeyComponent >(); 
    private Dictionary< PropertyKeyComponent, int > m_propertyKeysByComponentPrefab = new Dictionary< PropertyKeyComponent, int >(); 
}

}
