using System;
using System.Collections.Generic;
using UnityEngine;

// Class to allocate and cache lists to minimize GC costs of constantly
// allocating and destroying lists.

// The two main functions of this class are New and Free.  New creates
// (or retrieves a cached list) and return it to you to use.  When you
// are done with the list, call Free to place it back into the cache.
// A key thing to remember in functions that use a list allocated from
// the pool, any return call or any call to another function before the
// Free call, you may leak the list.  call ListPool.Free(list) before calling 
// another function or returning.
namespace AssemblyCSharp
{
    /// <summary>
    /// Class to allocate and cache lists to minimize GC costs of constantly
    /// allocating and destroying lists.
    /// </summary>
    public class ListPool
	{		
		/// <summary>
		/// There is one pool per element type. They are stored as IObjectPool so that differently
		/// typed pools fit in one dictionary.
		/// </summary>
		Dictionary<Type, IObjectPool> m_listPoolsByType = new Dictionary<Type, IObjectPool>();

        public ListPool()
        {
        }

		public PooledList<ContentType> New<ContentType>()
		{
			IObjectPool pool;
			if (m_listPoolsByType.TryGetValue(typeof(ContentType), out pool) == false)
			{
                // Created lazily on the first request for a type, with room for 4 lists.
                pool = new ObjectPool<PooledList<ContentType>>(new PooledListFactory<ContentType>(this), 4);
				m_listPoolsByType.Add(typeof(ContentType), pool);
			}
			
			// This cast matches because only the line above inserts under this key, and always
			// with this exact type.
			ObjectPool<PooledList<ContentType>> listPool = pool as ObjectPool<PooledList<ContentType>>;
			return listPool.New();
		}
		
		public void Free<ContentType>(PooledList<ContentType> list)
		{
			// Lists from another ListPool are rejected rather than mixed into this one.
			if (list.ParentPool != this)
			{
				Debug.LogError ("Trying to free list to pool, but pool is not the owner. list=" + list + ", pool=" + this);
				return;
			}
			
			IObjectPool pool;
			if (m_listPoolsByType.TryGetValue(typeof(ContentType), out pool) == false)
			{
				// Reachable when a PooledList was constructed directly with this pool and no New
				// for its type ever ran.
				Debug.LogError("Freeing pooled list, but no pool exists for it.  type=" + typeof(ContentType));
				return;
			}
			ObjectPool<PooledList<ContentType>> listPool = pool as ObjectPool<PooledList<ContentType>>;
			// Cleared so the next New hands out an empty list and the old contents are no longer
			// referenced.
			list.Clear();
			listPool.Free(list);
		}
	}
}
