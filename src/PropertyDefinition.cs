/*
 * Describes one property on a scene object: its enum, value type, defaults, ranges, aggregation
 * and up to two typed parameters. EncodeKey packs the enum and both parameter keys into one int,
 * after getParamKey checks each param against its ParameterDefinition. GetValueType resolves
 * Formula-typed properties to the formula's result type, and CanNotify excludes formulas from
 * listener notification.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using AssemblyCSharp;

public class PropertyDefinition : MonoBehaviour
{
	public enum ParamType
	{
		Int,
		Prefab
	}

	[System.Serializable]
	public class ParameterDefinition
	{
		public ParamType ParameterType;
		public PropertyKeyComponent PrefabParamValue;
		public int IntParamMin;
		public int IntParamMax;

		/// <summary>
		/// Built fresh from IntParamMin and IntParamMax on each read; getParamKey checks those same
		/// bounds inclusively.
		/// </summary>
		public IRange IntParamRange
		{
			get
			{
				return new IRange(IntParamMin, IntParamMax);
			}
		}

	}

	public enum ValueType
	{
		Bool,
		Int,
		Float,
		Prefab,
		Formula,
		Time
	}

	public enum AggregationType
	{
		None,
		Add,
		Multiply,
		Max,
		Min
	}

	public const int ParamCountMax = 2;

	public string Name
	{
		get { return gameObject.name; }
	}

	public string EnumString;
	public Property Enum;
	public Sound SoundEffectPrefab;
	public bool Saved;
	public PropertyTooltip Tooltip;
	public PropertyIcon IconPrefab;
	public PropertyIcon IconSummaryPrefab;
	public PropertyComparer ComparerPrefab;
	public bool TooltipIsManual;

	public bool NotifyListeners;

	public ValueType PropertyValueType;
	public PropertyKeyComponent ValuePrefabType;

	public bool IgnoreInvalidOnLoad;

	public bool ReadOnly;
	public bool DefaultBoolValue;
	public int DefaultIntValue;
	public float DefaultFloatValue;
	public PropertyKeyComponent DefaultPrefabValue;
	public Formula DefaultFormulaValue;

	public int IntMin;
	public int IntMax;
	public float FloatMin;
	public float FloatMax;
	public bool FloatAsIntAvoidZero;
	public int IntSevereOutOfRangeDiff;
	public float FloatSevereOutOfRangeDiff;

	/// <summary>
	/// Stored in DefaultFloatValue as seconds, so setting 1.5 minutes writes 90, and reading 90
	/// returns 1.5 minutes.
	/// </summary>
	public TimeSpan DefaultTimeValue
	{
		get
		{
			return TimeSpan.FromSeconds(DefaultFloatValue);
		}
		set
		{
			DefaultFloatValue = System.Convert.ToSingle(value.TotalSeconds);
		}
	}

	/// <summary>
	/// A Formula-typed definition, or any type not listed here, yields a freshly constructed value
	/// with no field set.
	/// </summary>
	public PropertyCollection.PropertyValue DefaultPropertyValue
	{
		get
		{
			PropertyCollection.PropertyValue value = new PropertyCollection.PropertyValue();

			switch (PropertyValueType)
			{
				case ValueType.Bool:
				{
					value.Bool = DefaultBoolValue;
					break;
				}
				case ValueType.Float:
				{
					value.Float = DefaultFloatValue;
					break;
				}
				case ValueType.Int:
				{
					value.Int = DefaultIntValue;
					break;
				}
				case ValueType.Prefab:
				{
					value.Prefab = DefaultPrefabValue;
					break;
				}
				case ValueType.Time:
				{
					value.Time = DefaultTimeValue;
					break;
				}
				default:
				{
					break;
				}
			}

			return value;
		}

	}

	public IRange IntRange
	{
		get { return new IRange(IntMin, IntMax); }
	}

	public Range FloatRange
	{
		get { return new Range(FloatMin, FloatMax); }
	}

	public int ParamCount;
	public List<ParameterDefinition> ParameterDefinitions;
	public AggregationType Aggregation;

	/// <summary>
	/// Key layout: bits 0-7 hold the enum, bits 8-19 hold param0 and bits 20-31 hold param1, so
	/// each param key must be below 4096.
	/// </summary>
	static int s_enumBits = 8;
	static int s_paramBits = 12;
	static int s_enumShift = 0;
	static int s_param0Shift = s_enumBits;
	static int s_param1Shift = s_enumBits + s_paramBits;

	/// <summary>
	/// Returns true with key 0 for an unset param the definition does not require. It logs and
	/// returns false for a missing required param, an extra param, a type mismatch, a null or
	/// wrongly typed prefab, an out-of-range int, or a key too wide for 12 bits.
	/// </summary>
	static bool getParamKey(PropertyParam param, PropertyDefinition propertyDef, int paramIndex, out int paramKey)
	{
		if ( ! param.IsValid)
		{
			if (paramIndex < propertyDef.ParamCount)
			{
				Debug.LogError(string.Format("Param{0} missing when accessing property {1}", paramIndex, propertyDef));
				paramKey = 0;
				return false;
			}

			paramKey = 0;
			return true;
		}
		else if (paramIndex >= propertyDef.ParamCount)
		{
			Debug.LogError(string.Format("Extra param{0} {1} when accessing property {2}", paramIndex, param, propertyDef));
			paramKey = 0;
			return false;
		}

		PropertyDefinition.ParameterDefinition paramDef = propertyDef.ParameterDefinitions[paramIndex];

		if (param.ParamType != paramDef.ParameterType)
		{
			Debug.LogError(string.Format("Param{0} is wrong type. expected={1}, provided={2} for property {3}", paramIndex, paramDef.ParameterType, param.ParamType, propertyDef));
			paramKey = 0;
			return false;
		}

		if (paramDef.ParameterType == ParamType.Prefab)
		{
			PropertyKeyComponent param_prefabKey = param.Prefab;
			if (param_prefabKey == null)
			{
				Debug.LogErrorFormat("{0} property param{1} is required but not present", propertyDef, paramIndex);
				paramKey = 0;
				return false;
			}

			System.Type t_param = param_prefabKey.GetType();
			System.Type t_paramDef = paramDef.PrefabParamValue.GetType();
			// The given prefab must be the expected component type or derive from it.
			if (t_param != t_paramDef && !t_param.IsSubclassOf(t_paramDef))
			{
				Debug.LogError(string.Format("{0} property param{1} is wrong type. given={2}, expected={3}", propertyDef, paramIndex, t_param, t_paramDef));
				paramKey = 0;
				return false;
			}

			// A prefab param contributes its PropertyKey, while an int param contributes its own
			// value.
			paramKey = param_prefabKey.PropertyKey;
		}
		else
		{
			int i_param = param.Int;

			// validate int param against constraints

			if ( (i_param < paramDef.IntParamMin) || (i_param > paramDef.IntParamMax) )
			{
				Debug.LogError(string.Format("{0} property param{1} is out of range. given={2}, min={3}, max={4}", propertyDef, paramIndex, i_param, paramDef.IntParamMin, paramDef.IntParamMax));
				paramKey = 0;
				return false;
			}

			paramKey = i_param;
		}

		// Example: an int param of 4096 passes a range check whose maximum is 5000 but fails here,
		// since 1 << 12 is 4096.
		if (paramKey >= (1 << s_paramBits))
		{
			Debug.LogError(string.Format("Param{0} exceeds the allowed {1} bits", paramIndex, s_paramBits));
			paramKey = 0;
			return false;
		}

		return true;
	
	}

	/// <summary>
	/// Fails with key 0 on a null definition or when either param fails. Example: enum 5, param0 3
	/// and param1 2 give (2 &lt;&lt; 20) | (3 &lt;&lt; 8) | 5 = 2097925. A property without params
	/// gets a key equal to its enum.
	/// </summary>
	static public bool EncodeKey(PropertyDefinition propertyDef, PropertyParam param0, PropertyParam param1, out int propertyKey)
	{
		if (propertyDef == null)
		{
			propertyKey = 0;
			return false;
		}

		int param0Key;
		if ( ! getParamKey(param0, propertyDef, 0, out param0Key))
		{
			propertyKey = 0;
			return false;
		}
		
		int param1Key;
		if ( ! getParamKey(param1, propertyDef, 1, out param1Key))
		{
			propertyKey = 0;
			return false;
		}

		if ((int)propertyDef.Enum >= (1 << s_enumBits))
		{
			Debug.LogError(string.Format("Too many property enums to fit in {0} bits", s_enumBits));
		}

		propertyKey = (param1Key << s_param1Shift) | (param0Key << s_param0Shift) | ((int)propertyDef.Enum << s_enumShift);

		return true;
	}

	/// <summary>
	/// Goes through GetValueType, so a Formula whose result is Float also counts as a float value.
	/// </summary>
	public bool IsFloatValue()
	{
		return GetValueType() == ValueType.Float;
	}

	public bool IsTimeValue()
	{
		return GetValueType() == ValueType.Time;
	}

	public bool IsIntValue()
	{
		return GetValueType() == ValueType.Int;
	}

	/// <summary>
	/// Formula types report Int, Float or Time from DefaultFormulaValue.Result. A Formula with no
	/// default formula or another result type, or any unknown enum value, logs and falls back to
	/// Int.
	/// </summary>
	public ValueType GetValueType()
	{
		switch (PropertyValueType)
		{
			case ValueType.Bool:
			case ValueType.Int:
			case ValueType.Float:
			case ValueType.Prefab:
			case ValueType.Time:
			{
				return PropertyValueType;
			}
			case ValueType.Formula:
			{
				if (DefaultFormulaValue != null)
				{
					switch (DefaultFormulaValue.Result)
					{
						case Formula.ResultType.Int:
							return ValueType.Int;
						case Formula.ResultType.Float:
							return ValueType.Float;
						case Formula.ResultType.Time:
							return ValueType.Time;
					}
				}
				break;
			}
		}

		Debug.LogErrorFormat("Invalid property value type for {0}", this);
		return ValueType.Int;
	}

	/// <summary>
	/// Formula-valued properties never notify, even when NotifyListeners is set.
	/// </summary>
	public bool CanNotify()
	{
		return NotifyListeners && (PropertyValueType != ValueType.Formula);
	}
}
