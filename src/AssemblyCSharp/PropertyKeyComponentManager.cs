namespace AssemblyCSharp
{
	/// <summary>
	/// Holds one PropertyKeyComponentGroup per group enum, which hand out the components' keys.
	/// </summary>
	public class PropertyKeyComponentManager
	{
		/// <summary>
		/// Bits of a key that hold the id within its group; the group's number sits above them.
		/// </summary>
		private const int kIdBits = 8;

		private PropertyKeyComponentGroup[] m_groups = new PropertyKeyComponentGroup[(int)PropertyKeyComponentGroup.Enum.NumGroups];

		public static PropertyKeyComponentManager Instance
		{
			get { return Director.Instance.PropertyKeyComponentManager; }
		}

		public PropertyKeyComponentGroup GetGroup(PropertyKeyComponent component)
		{
			int group = (int)component.PropertyGroupEnum;
			if (m_groups[group] == null)
			{
				m_groups[group] = new PropertyKeyComponentGroup(component.PropertyGroupEnum);
			}
			return m_groups[group];
		}

		/// <summary>
		/// Group in the upper bits, id in the lower 8, so keys stay within the 12 bits a property
		/// param may use: group 2, id 5 gives 517.
		/// </summary>
		public static int EncodeKey(PropertyKeyComponentGroup.Enum group, int id)
		{
			if (id >= (1 << kIdBits))
			{
				UnityEngine.Debug.LogErrorFormat("Property key id {0} of group {1} does not fit in {2} bits", id, group, kIdBits);
			}
			return ((int)group << kIdBits) | id;
		}
	}
}
