using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// A binary min-heap: Pop hands back the item the comparer orders first. The indexer walks
	/// the items in heap order, which is not sorted order.
	/// </summary>
	public class PriorityQueueB<T>
	{
		private List<T> m_items = new List<T>();
		private IComparer<T> m_comparer;

		public PriorityQueueB(IComparer<T> comparer)
		{
			m_comparer = comparer;
		}

		public int Count { get { return m_items.Count; } }

		public T this[int index] { get { return m_items[index]; } }

		public void Clear()
		{
			m_items.Clear();
		}

		/// <summary>
		/// Adds the item and returns the index it settled at.
		/// </summary>
		public int Push(T item)
		{
			int index = m_items.Count;
			m_items.Add(item);
			while (index > 0)
			{
				int parent = (index - 1) / 2;
				if (m_comparer.Compare(m_items[index], m_items[parent]) >= 0)
				{
					break;
				}
				swap(index, parent);
				index = parent;
			}
			return index;
		}

		/// <summary>
		/// Removes and returns the first item; default, with an error, when the queue is empty.
		/// </summary>
		public T Pop()
		{
			if (m_items.Count == 0)
			{
				Debug.LogError("Pop from an empty priority queue");
				return default(T);
			}
			T first = m_items[0];
			int last = m_items.Count - 1;
			m_items[0] = m_items[last];
			m_items.RemoveAt(last);

			int index = 0;
			while (true)
			{
				int child = index * 2 + 1;
				if (child >= m_items.Count)
				{
					break;
				}
				if (child + 1 < m_items.Count && m_comparer.Compare(m_items[child + 1], m_items[child]) < 0)
				{
					++child;
				}
				if (m_comparer.Compare(m_items[child], m_items[index]) >= 0)
				{
					break;
				}
				swap(index, child);
				index = child;
			}
			return first;
		}

		private void swap(int a, int b)
		{
			T item = m_items[a];
			m_items[a] = m_items[b];
			m_items[b] = item;
		}
	}
}
