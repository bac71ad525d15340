namespace AssemblyCSharp
{
	/// <summary>
	/// Told when a child collection is added to or removed from a collection it listens to.
	/// </summary>
	public interface IPropertyHierarchyListener
	{
		void OnPropertyHierarchyChanged(PropertyCollection collection, PropertyCollection child, bool wasAdded);
	}
}
