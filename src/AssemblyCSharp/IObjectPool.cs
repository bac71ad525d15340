namespace AssemblyCSharp
{
	/// <summary>
	/// Untyped face of ObjectPool, so pools of different element types can share one collection.
	/// </summary>
	public interface IObjectPool
	{
	}
}
