using System.Collections.Generic;

namespace AssemblyCSharp
{
	/// <summary>
	/// Keeps freed objects for reuse. New hands back the most recently freed object and asks the
	/// factory only when none is free. The pool starts with initialCapacity objects made up front.
	/// </summary>
	public class ObjectPool<T> : IObjectPool
	{
		private IObjectFactory<T> m_factory;
		private Stack<T> m_free;

		public ObjectPool(IObjectFactory<T> factory, int initialCapacity)
		{
			m_factory = factory;
			m_free = new Stack<T>(initialCapacity);
			for (int ii = 0; ii < initialCapacity; ii++)
			{
				m_free.Push(factory.New());
			}
		}

		public T New()
		{
			if (m_free.Count > 0)
			{
				return m_free.Pop();
			}
			return m_factory.New();
		}

		/// <summary>
		/// The object must not be used after this call.
		/// </summary>
		public void Free(T obj)
		{
			m_free.Push(obj);
		}
	}
}
