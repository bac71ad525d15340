namespace AssemblyCSharp
{
	/// <summary>
	/// A system made from a prefab by PrefabSystem.InstanceSystem, told once when it is in place.
	/// </summary>
	public interface IPrefabSystem
	{
		void OnSystemCreated();
	}
}
