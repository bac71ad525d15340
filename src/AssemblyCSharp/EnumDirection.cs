namespace AssemblyCSharp
{
	/// <summary>
	/// The order an enumeration walks a collection in.
	/// </summary>
	public enum EnumDirection
	{
		Forward,
	}
}
