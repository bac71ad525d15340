namespace AssemblyCSharp
{
	/// <summary>
	/// Makes the objects an ObjectPool hands out when its free list is empty.
	/// </summary>
	public interface IObjectFactory<T>
	{
		T New();
	}
}
