using System.Collections.Generic;

namespace AssemblyCSharp
{
    /// <summary>
    /// Carries the owning pool so every list it builds knows where to go back.
    /// </summary>
    public class PooledListFactory<T> : IObjectFactory<PooledList<T>>
    {
        private ListPool m_listPool;

        public PooledListFactory( ListPool listPool )
        {
            m_listPool = listPool;
        }

        public PooledList<T> New()
        {
            return new PooledList<T>(m_listPool);
        }
    }

    /// <summary>
    /// Derives from List&lt;T&gt; so it can be passed anywhere a List&lt;T&gt; is expected.
    /// </summary>
    public class PooledList<T> : List<T>
    {
        public ListPool ParentPool { get; private set; }

        public PooledList(ListPool parentPool)
        {        
            ParentPool = parentPool;
        }

        public PooledList(ListPool parentPool, int initialCapacity) : base(initialCapacity)
        {
            ParentPool = parentPool;
        }

        /// <summary>
        /// Convenience method to return the provided list back to the pool from which it
        /// was created.  Equivalent to calling ListPool.Free(list)
        /// </summary>
        public void Free()
        {
            // The list must not be used after this call.
            ParentPool.Free<T>(this);
        }
    }
}
