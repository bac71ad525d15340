namespace AssemblyCSharp
{
	/// <summary>
	/// Told of each change to a notifying property of the collections it listens to.
	/// </summary>
	public interface IPropertyListener
	{
		void OnPropertyChanged(PropertyChange change);
	}
}
