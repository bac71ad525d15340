namespace AssemblyCSharp
{
	/// <summary>
	/// Makes each object with its parameterless constructor.
	/// </summary>
	public class HeapObjectFactory<T> : IObjectFactory<T> where T : class, new()
	{
		public T New()
		{
			return new T();
		}
	}
}
