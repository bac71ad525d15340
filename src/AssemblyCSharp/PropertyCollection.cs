using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// The typed values of one owner (an actor, a skill, a modifier...), each stored under a key
	/// packed from its definition and params. Definitions give the type, limits and defaults; a
	/// Formula definition's value is computed by its formula on every read. Child collections
	/// (a modifier's values, say) count towards this one's reads, combined as the definition's
	/// Aggregation says. Changes to notifying definitions are sent to the listeners and the owner.
	/// </summary>
	public class PropertyCollection
	{
		public struct PropertyValue
		{
			public bool Bool;
			public int Int;
			public float Float;
			public PropertyKeyComponent Prefab;
			public TimeSpan Time;
		}

		/// <summary>
		/// Walks a collection's stored entries; pooled by PropertyManager.
		/// </summary>
		public class PropertyEnumerator
		{
		}

		private class Entry
		{
			public PropertyDefinition Definition;
			public PropertyValue Value;
			public PropertyParam Param0;
			public PropertyParam Param1;
		}

		private Dictionary<int, Entry> m_entries = new Dictionary<int, Entry>();
		private List<PropertyCollection> m_children;
		private List<IPropertyListener> m_listeners;
		private List<IPropertyHierarchyListener> m_hierarchyListeners;

		public PropertyCollection(IPropertyOwner owner)
		{
			Owner = owner;
		}

		public IPropertyOwner Owner { get; private set; }

		/// <summary>
		/// How far this owner's values stray from the norm; 1 for the norm.
		/// </summary>
		public virtual float Variance
		{
			get { return 1.0f; }
		}

		public override string ToString()
		{
			return string.Format("PropertyCollection(owner={0}, count={1})", Owner, m_entries.Count);
		}

		#region lookups
		/// <summary>
		/// The definition and storage key for id and params, or false with an error logged.
		/// </summary>
		private bool findKey(Property id, PropertyParam param0, PropertyParam param1, out PropertyDefinition propertyDef, out int propertyKey)
		{
			propertyKey = 0;
			propertyDef = PropertyDefinitionManager.Instance.GetDefinition(id);
			if (propertyDef == null)
			{
				Debug.LogErrorFormat("No property definition for {0}", id);
				return false;
			}
			return PropertyDefinition.EncodeKey(propertyDef, param0, param1, out propertyKey);
		}

		private bool findKey(Property id, PropertyDefinition.ValueType valueType, PropertyParam param0, PropertyParam param1, out PropertyDefinition propertyDef, out int propertyKey)
		{
			if (!findKey(id, param0, param1, out propertyDef, out propertyKey))
			{
				return false;
			}
			if (propertyDef.GetValueType() != valueType)
			{
				Debug.LogErrorFormat("Property {0} is not a {1} value", propertyDef, valueType);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Every int read goes through here, formula properties included. On a miss it returns
		/// false with the definition's default.
		/// </summary>
		protected virtual bool retrieveValueInt(out int value, PropertyDefinition propertyDef, int propertyKey, PropertyParam param0, PropertyParam param1)
		{
			PropertyValue propertyValue;
			bool found = retrieveValue(out propertyValue, propertyDef, propertyKey, param0, param1);
			value = propertyValue.Int;
			return found;
		}

		/// <summary>
		/// Every float read goes through here, formula properties included.
		/// </summary>
		protected virtual bool retrieveValueFloat(out float value, PropertyDefinition propertyDef, int propertyKey, PropertyParam param0, PropertyParam param1)
		{
			PropertyValue propertyValue;
			bool found = retrieveValue(out propertyValue, propertyDef, propertyKey, param0, param1);
			value = propertyValue.Float;
			return found;
		}

		/// <summary>
		/// A formula property is computed here; a stored one is this collection's entry combined
		/// with its children's.
		/// </summary>
		private bool retrieveValue(out PropertyValue value, PropertyDefinition propertyDef, int propertyKey, PropertyParam param0, PropertyParam param1)
		{
			if (propertyDef.PropertyValueType == PropertyDefinition.ValueType.Formula)
			{
				if (propertyDef.DefaultFormulaValue != null && propertyDef.DefaultFormulaValue.Evaluate(this, out value, param0, param1))
				{
					return true;
				}
				value = propertyDef.DefaultPropertyValue;
				return false;
			}

			if (retrieveStored(out value, propertyDef, propertyKey, param0, param1))
			{
				return true;
			}
			value = propertyDef.DefaultPropertyValue;
			return false;
		}

		/// <summary>
		/// This collection's own entry combined with each child's value.
		/// </summary>
		private bool retrieveStored(out PropertyValue value, PropertyDefinition propertyDef, int propertyKey, PropertyParam param0, PropertyParam param1)
		{
			value = new PropertyValue();
			bool found = false;
			Entry entry;
			if (m_entries.TryGetValue(propertyKey, out entry))
			{
				value = entry.Value;
				found = true;
			}
			if (m_children != null)
			{
				for (int i = 0; i < m_children.Count; i++)
				{
					PropertyValue childValue;
					if (m_children[i].retrieveChild(out childValue, propertyDef, propertyKey, param0, param1))
					{
						value = found ? aggregate(propertyDef, value, childValue) : childValue;
						found = true;
					}
				}
			}
			return found;
		}

		/// <summary>
		/// A child's int and float values are read through its own retrieval, so a subclass
		/// collection (a skill's, a weapon's) answers with the values it works out.
		/// </summary>
		private bool retrieveChild(out PropertyValue value, PropertyDefinition propertyDef, int propertyKey, PropertyParam param0, PropertyParam param1)
		{
			value = new PropertyValue();
			switch (propertyDef.PropertyValueType)
			{
				case PropertyDefinition.ValueType.Int:
					return retrieveValueInt(out value.Int, propertyDef, propertyKey, param0, param1);
				case PropertyDefinition.ValueType.Float:
					return retrieveValueFloat(out value.Float, propertyDef, propertyKey, param0, param1);
			}
			return retrieveStored(out value, propertyDef, propertyKey, param0, param1);
		}

		/// <summary>
		/// Combines a value found so far with a child's. With no aggregation the first found stays.
		/// </summary>
		private static PropertyValue aggregate(PropertyDefinition propertyDef, PropertyValue a, PropertyValue b)
		{
			switch (propertyDef.Aggregation)
			{
				case PropertyDefinition.AggregationType.Add:
					a.Bool = a.Bool || b.Bool;
					a.Int += b.Int;
					a.Float += b.Float;
					a.Time += b.Time;
					break;
				case PropertyDefinition.AggregationType.Multiply:
					a.Bool = a.Bool && b.Bool;
					a.Int *= b.Int;
					a.Float *= b.Float;
					break;
				case PropertyDefinition.AggregationType.Max:
					a.Bool = a.Bool || b.Bool;
					a.Int = Math.Max(a.Int, b.Int);
					a.Float = Math.Max(a.Float, b.Float);
					a.Time = (b.Time > a.Time) ? b.Time : a.Time;
					break;
				case PropertyDefinition.AggregationType.Min:
					a.Bool = a.Bool && b.Bool;
					a.Int = Math.Min(a.Int, b.Int);
					a.Float = Math.Min(a.Float, b.Float);
					a.Time = (b.Time < a.Time) ? b.Time : a.Time;
					break;
			}
			return a;
		}

		public bool TryGetInt(out int value, Property id, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			PropertyDefinition propertyDef;
			int propertyKey;
			if (!findKey(id, PropertyDefinition.ValueType.Int, param0, param1, out propertyDef, out propertyKey))
			{
				value = 0;
				return false;
			}
			return retrieveValueInt(out value, propertyDef, propertyKey, param0, param1);
		}

		public bool TryGetFloat(out float value, Property id, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			PropertyDefinition propertyDef;
			int propertyKey;
			if (!findKey(id, PropertyDefinition.ValueType.Float, param0, param1, out propertyDef, out propertyKey))
			{
				value = 0f;
				return false;
			}
			return retrieveValueFloat(out value, propertyDef, propertyKey, param0, param1);
		}

		public bool TryGetTime(out TimeSpan value, Property id, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			PropertyValue propertyValue;
			bool found = tryGetValue(out propertyValue, id, PropertyDefinition.ValueType.Time, param0, param1);
			value = propertyValue.Time;
			return found;
		}

		private bool tryGetValue(out PropertyValue value, Property id, PropertyDefinition.ValueType valueType, PropertyParam param0, PropertyParam param1)
		{
			PropertyDefinition propertyDef;
			int propertyKey;
			if (!findKey(id, valueType, param0, param1, out propertyDef, out propertyKey))
			{
				value = new PropertyValue();
				return false;
			}
			return retrieveValue(out value, propertyDef, propertyKey, param0, param1);
		}

		public int GetInt(Property id, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			int value;
			TryGetInt(out value, id, param0, param1);
			return value;
		}

		public float GetFloat(Property id, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			float value;
			TryGetFloat(out value, id, param0, param1);
			return value;
		}

		public bool GetBool(Property id, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			PropertyValue value;
			tryGetValue(out value, id, PropertyDefinition.ValueType.Bool, param0, param1);
			return value.Bool;
		}

		public T GetPrefab<T>(Property id, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam)) where T : PropertyKeyComponent
		{
			PropertyValue value;
			tryGetValue(out value, id, PropertyDefinition.ValueType.Prefab, param0, param1);
			return value.Prefab as T;
		}

		/// <summary>
		/// True when this collection or a child stores the property.
		/// </summary>
		public bool HasProperty(Property id, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			PropertyDefinition propertyDef;
			int propertyKey;
			PropertyValue value;
			return findKey(id, param0, param1, out propertyDef, out propertyKey) && retrieveStored(out value, propertyDef, propertyKey, param0, param1);
		}
		#endregion

		#region changes
		/// <summary>
		/// Stores the value under id and params; ints and floats are held to the definition's
		/// limits when it has any. Refused, with an error logged, for a missing definition, bad
		/// params or a value of the wrong type.
		/// </summary>
		private bool setValue(Property id, PropertyDefinition.ValueType valueType, PropertyValue value, PropertyParam param0, PropertyParam param1)
		{
			PropertyDefinition propertyDef;
			int propertyKey;
			if (!findKey(id, param0, param1, out propertyDef, out propertyKey))
			{
				return false;
			}
			if (propertyDef.PropertyValueType != valueType)
			{
				Debug.LogErrorFormat("Can't set property {0} of type {1} to a {2} value", propertyDef, propertyDef.PropertyValueType, valueType);
				return false;
			}

			if (propertyDef.IntMax > propertyDef.IntMin)
			{
				value.Int = Mathf.Clamp(value.Int, propertyDef.IntMin, propertyDef.IntMax);
			}
			if (propertyDef.FloatMax > propertyDef.FloatMin)
			{
				value.Float = Mathf.Clamp(value.Float, propertyDef.FloatMin, propertyDef.FloatMax);
			}

			Entry entry;
			PropertyValue valuePrev = propertyDef.DefaultPropertyValue;
			if (m_entries.TryGetValue(propertyKey, out entry))
			{
				valuePrev = entry.Value;
			}
			else
			{
				entry = new Entry();
				entry.Definition = propertyDef;
				entry.Param0 = param0;
				entry.Param1 = param1;
				m_entries.Add(propertyKey, entry);
			}
			entry.Value = value;

			notify(propertyDef, value, valuePrev, param0, param1);
			return true;
		}

		/// <summary>
		/// Tells the listeners and the owner, when the definition notifies and the value changed.
		/// </summary>
		private void notify(PropertyDefinition propertyDef, PropertyValue value, PropertyValue valuePrev, PropertyParam param0, PropertyParam param1)
		{
			if (!propertyDef.CanNotify() || value.Equals(valuePrev))
			{
				return;
			}
			IPropertyListener ownerListener = Owner as IPropertyListener;
			if (ownerListener == null && (m_listeners == null || m_listeners.Count == 0))
			{
				return;
			}

			PropertyManager propertyManager = PropertyManager.Instance;
			PropertyChange change = propertyManager.NewPropertyChange();
			change.Collection = this;
			change.PropertyDef = propertyDef;
			change.Value = value;
			change.ValuePrev = valuePrev;
			change.Param0 = param0;
			change.Param1 = param1;

			if (ownerListener != null)
			{
				ownerListener.OnPropertyChanged(change);
			}
			if (m_listeners != null)
			{
				// A copy, so a listener may add or remove listeners while being told.
				IPropertyListener[] listeners = m_listeners.ToArray();
				for (int i = 0; i < listeners.Length; i++)
				{
					listeners[i].OnPropertyChanged(change);
				}
			}
			propertyManager.FreePropertyChange(change);
		}

		public bool SetInt(Property id, int value, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			PropertyValue propertyValue = new PropertyValue();
			propertyValue.Int = value;
			return setValue(id, PropertyDefinition.ValueType.Int, propertyValue, param0, param1);
		}

		public bool SetFloat(Property id, float value, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			PropertyValue propertyValue = new PropertyValue();
			propertyValue.Float = value;
			return setValue(id, PropertyDefinition.ValueType.Float, propertyValue, param0, param1);
		}

		public bool SetBool(Property id, bool value, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			PropertyValue propertyValue = new PropertyValue();
			propertyValue.Bool = value;
			return setValue(id, PropertyDefinition.ValueType.Bool, propertyValue, param0, param1);
		}

		public bool SetTime(Property id, TimeSpan value, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			PropertyValue propertyValue = new PropertyValue();
			propertyValue.Time = value;
			return setValue(id, PropertyDefinition.ValueType.Time, propertyValue, param0, param1);
		}

		public bool SetPrefab(Property id, PropertyKeyComponent value, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			PropertyValue propertyValue = new PropertyValue();
			propertyValue.Prefab = value;
			return setValue(id, PropertyDefinition.ValueType.Prefab, propertyValue, param0, param1);
		}

		/// <summary>
		/// Adds one to this collection's own stored int (children aside).
		/// </summary>
		public bool Increment(Property id, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			return SetInt(id, getStoredInt(id, param0, param1) + 1, param0, param1);
		}

		public bool Decrement(Property id, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			return SetInt(id, getStoredInt(id, param0, param1) - 1, param0, param1);
		}

		private int getStoredInt(Property id, PropertyParam param0, PropertyParam param1)
		{
			PropertyDefinition propertyDef;
			int propertyKey;
			Entry entry;
			if (findKey(id, param0, param1, out propertyDef, out propertyKey) && m_entries.TryGetValue(propertyKey, out entry))
			{
				return entry.Value.Int;
			}
			return (propertyDef != null) ? propertyDef.DefaultIntValue : 0;
		}

		/// <summary>
		/// Removes this collection's own entry; false when it had none.
		/// </summary>
		public bool Remove(Property id, PropertyParam param0 = default(PropertyParam), PropertyParam param1 = default(PropertyParam))
		{
			PropertyDefinition propertyDef;
			int propertyKey;
			Entry entry;
			if (!findKey(id, param0, param1, out propertyDef, out propertyKey) || !m_entries.TryGetValue(propertyKey, out entry))
			{
				return false;
			}
			m_entries.Remove(propertyKey);
			notify(propertyDef, propertyDef.DefaultPropertyValue, entry.Value, param0, param1);
			return true;
		}

		/// <summary>
		/// Rolls and stores the prototype's initial values.
		/// </summary>
		public void AddPrototypeValues(PropertyCollectionPrototype prototype, System.Random rand)
		{
			if (prototype.InitialValues == null)
			{
				return;
			}
			for (int i = 0; i < prototype.InitialValues.Count; i++)
			{
				float rolled;
				if (!prototype.InitialValues[i].Instance(this, rand, out rolled, PropertyInitialValue.RangeMultiplierInvalid))
				{
					Debug.LogErrorFormat("Unable to set initial value {0} on {1}", prototype.InitialValues[i], this);
				}
			}
		}
		#endregion

		#region listeners and children
		public void AddOrRemoveListener(IPropertyListener listener, bool add)
		{
			if (m_listeners == null)
			{
				m_listeners = new List<IPropertyListener>();
			}
			if (add)
			{
				if (!m_listeners.Contains(listener))
				{
					m_listeners.Add(listener);
				}
			}
			else
			{
				m_listeners.Remove(listener);
			}
		}

		/// <summary>
		/// True when added, so the caller removes it again later; false when it was already a child.
		/// </summary>
		public bool AddChild(PropertyCollection child)
		{
			if (m_children == null)
			{
				m_children = new List<PropertyCollection>();
			}
			if (child == this || m_children.Contains(child))
			{
				return false;
			}
			m_children.Add(child);
			notifyHierarchy(child, true);
			return true;
		}

		public bool RemoveChild(PropertyCollection child)
		{
			if (m_children == null || !m_children.Remove(child))
			{
				return false;
			}
			notifyHierarchy(child, false);
			return true;
		}

		/// <summary>
		/// The listener is told of each child added to or removed from this collection.
		/// </summary>
		public void AddOrRemoveHierarchyListener(IPropertyHierarchyListener listener, bool add)
		{
			if (m_hierarchyListeners == null)
			{
				m_hierarchyListeners = new List<IPropertyHierarchyListener>();
			}
			m_hierarchyListeners.Remove(listener);
			if (add)
			{
				m_hierarchyListeners.Add(listener);
			}
		}

		private void notifyHierarchy(PropertyCollection child, bool wasAdded)
		{
			if (m_hierarchyListeners == null)
			{
				return;
			}
			// A copy, so a listener may add or remove listeners while being told.
			foreach (IPropertyHierarchyListener listener in m_hierarchyListeners.ToArray())
			{
				listener.OnPropertyHierarchyChanged(this, child, wasAdded);
			}
		}

		public void AddOrRemoveChild(PropertyCollection child, bool add)
		{
			if (add)
			{
				AddChild(child);
			}
			else
			{
				RemoveChild(child);
			}
		}
		#endregion

		/// <summary>
		/// A pooled payload of this collection's Attack, times multiplier, for every damage type it
		/// has one for, from source and team. With markNewAffixes, damage an item's new affix raised
		/// counts as enhanced. The caller frees it.
		/// </summary>
		public DamagePayload NewDamagePayload(Actor source, Team team, float multiplier, bool markNewAffixes)
		{
			DamagePayload payload = CombatManager.Instance.NewPayload(source, team);
			Item item = Owner as Item;
			foreach (DamageType damageType in CombatManager.Instance.AllDamageTypePrefabs)
			{
				PropertyParam param = new PropertyParam(damageType);
				float attack;
				if (TryGetFloat(out attack, Property.Attack, param))
				{
					bool enhanced = markNewAffixes && item != null && item.IsPropertyFromNewAffix(Property.AttackBonus, param, default(PropertyParam));
					payload.AddDamage(damageType, attack * multiplier, enhanced);
				}
			}
			return payload;
		}

		/// <summary>
		/// Saves or loads the entries whose definitions are Saved: a count, then for each its
		/// property, params and value. On read, notifyListeners says whether the loaded values are
		/// announced like changes.
		/// </summary>
		public bool Transfer(Archive archive, bool notifyListeners)
		{
			List<Entry> saved = new List<Entry>();
			if (archive.IsWrite())
			{
				foreach (Entry entry in m_entries.Values)
				{
					if (entry.Definition.Saved)
					{
						saved.Add(entry);
					}
				}
			}

			int count = saved.Count;
			archive.TransferInt(ref count);
			for (int i = 0; i < count; i++)
			{
				Entry entry = archive.IsWrite() ? saved[i] : new Entry();
				Property id = archive.IsWrite() ? entry.Definition.Enum : Property.Invalid;
				archive.TransferEnum(ref id);
				PropertyDefinition propertyDef = PropertyDefinitionManager.Instance.GetDefinition(id);
				if (propertyDef == null)
				{
					Debug.LogErrorFormat("No property definition for saved property {0}", id);
					return false;
				}
				transferParam(archive, ref entry.Param0);
				transferParam(archive, ref entry.Param1);
				if (!transferValue(archive, propertyDef.PropertyValueType, ref entry.Value))
				{
					return false;
				}
				if (archive.IsRead() && !loadEntry(propertyDef, entry, notifyListeners))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A presence flag first, so a missing param stays missing.
		/// </summary>
		private static void transferParam(Archive archive, ref PropertyParam param)
		{
			bool present = param.IsValid;
			archive.TransferBool(ref present);
			if (present)
			{
				param.Transfer(archive);
			}
		}

		private static bool transferValue(Archive archive, PropertyDefinition.ValueType valueType, ref PropertyValue value)
		{
			switch (valueType)
			{
				case PropertyDefinition.ValueType.Bool:
					archive.TransferBool(ref value.Bool);
					break;
				case PropertyDefinition.ValueType.Int:
					archive.TransferInt(ref value.Int);
					break;
				case PropertyDefinition.ValueType.Float:
					int bits = BitConverter.SingleToInt32Bits(value.Float);
					archive.TransferInt(ref bits);
					value.Float = BitConverter.Int32BitsToSingle(bits);
					break;
				case PropertyDefinition.ValueType.Time:
					archive.TransferTimeSpan(ref value.Time);
					break;
				case PropertyDefinition.ValueType.Prefab:
					return archive.TransferPrefabReference(ref value.Prefab, true);
			}
			return true;
		}

		/// <summary>
		/// Stores a loaded entry. One whose params no longer resolve is dropped when its definition
		/// allows that, and fails the load otherwise.
		/// </summary>
		private bool loadEntry(PropertyDefinition propertyDef, Entry entry, bool notifyListeners)
		{
			int propertyKey;
			if (!PropertyDefinition.EncodeKey(propertyDef, entry.Param0, entry.Param1, out propertyKey))
			{
				if (propertyDef.IgnoreInvalidOnLoad)
				{
					return true;
				}
				Debug.LogErrorFormat("Unable to load property {0} into {1}", propertyDef, this);
				return false;
			}
			entry.Definition = propertyDef;
			PropertyValue valuePrev = propertyDef.DefaultPropertyValue;
			Entry existing;
			if (m_entries.TryGetValue(propertyKey, out existing))
			{
				valuePrev = existing.Value;
			}
			m_entries[propertyKey] = entry;
			if (notifyListeners)
			{
				notify(propertyDef, entry.Value, valuePrev, entry.Param0, entry.Param1);
			}
			return true;
		}

		/// <summary>
		/// Whether tooltips show this collection's values with the enhanced label.
		/// </summary>
		public virtual bool DisplayEnhancedLabelInTooltips()
		{
			return false;
		}
	}
}
