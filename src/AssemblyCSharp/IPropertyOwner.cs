namespace AssemblyCSharp
{
	/// <summary>
	/// Anything that has a property collection.
	/// </summary>
	public interface IPropertyOwner
	{
		PropertyCollection Properties { get; }
	}
}
