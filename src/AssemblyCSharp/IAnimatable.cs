namespace AssemblyCSharp
{
	/// <summary>
	/// Something that plays animations and tells its listeners about their events.
	/// </summary>
	public interface IAnimatable
	{
	}
}
