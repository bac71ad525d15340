using System.Collections;
using System.Collections.Generic;

namespace AssemblyCSharp
{
	/// <summary>
	/// A doubly linked list of pooled nodes that may be changed while it is being enumerated:
	/// removing the node an enumeration stands on, or the one it would visit next, moves that
	/// enumeration on to the following node. Nodes, enumerators and trackers come from the pools
	/// handed to the constructor, which several lists may share.
	/// </summary>
	public class SafeLinkedList<T>
	{
		public class Node
		{
			public T Value;
			public Node Next;
			public Node Prev;
		}

		/// <summary>
		/// Registers one open enumeration with its list, so removals can move it on.
		/// </summary>
		public class EnumeratorTracker
		{
			public Enumerator Enumerator;
			public EnumeratorTracker Next;
		}

		/// <summary>
		/// foreach disposes it, which hands it and its tracker back to the pools.
		/// </summary>
		public class Enumerator : IEnumerator<T>, IEnumerable<T>
		{
			private SafeLinkedList<T> m_list;
			private EnumeratorTracker m_tracker;
			private Node m_current;
			/// <summary>
			/// Where to go on after the current node was removed; used when m_current is null.
			/// </summary>
			private Node m_resume;
			private bool m_started;

			internal void Begin(SafeLinkedList<T> list, EnumeratorTracker tracker)
			{
				m_list = list;
				m_tracker = tracker;
				m_current = null;
				m_resume = null;
				m_started = false;
			}

			internal void OnRemoving(Node node)
			{
				if (m_current == node)
				{
					m_current = null;
					m_resume = node.Next;
				}
				else if (m_current == null && m_resume == node)
				{
					m_resume = node.Next;
				}
			}

			public T Current { get { return m_current.Value; } }

			object IEnumerator.Current { get { return Current; } }

			public bool MoveNext()
			{
				if (m_list == null)
				{
					return false;
				}
				if (!m_started)
				{
					m_started = true;
					m_current = m_list.m_head;
				}
				else if (m_current != null)
				{
					m_current = m_current.Next;
				}
				else
				{
					m_current = m_resume;
				}
				m_resume = null;
				return m_current != null;
			}

			public void Reset()
			{
				m_started = false;
				m_current = null;
				m_resume = null;
			}

			public void Dispose()
			{
				if (m_list != null)
				{
					SafeLinkedList<T> list = m_list;
					m_list = null;
					list.endEnumeration(this, m_tracker);
					m_tracker = null;
					m_current = null;
					m_resume = null;
				}
			}

			public Enumerator GetEnumerator()
			{
				return this;
			}

			IEnumerator<T> IEnumerable<T>.GetEnumerator()
			{
				return this;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this;
			}
		}

		private HeapObjectPool<Node> m_nodePool;
		private HeapObjectPool<Enumerator> m_enumeratorPool;
		private HeapObjectPool<EnumeratorTracker> m_trackerPool;

		private Node m_head;
		private Node m_tail;
		private EnumeratorTracker m_trackers;

		public SafeLinkedList(HeapObjectPool<Node> nodePool, HeapObjectPool<Enumerator> enumeratorPool, HeapObjectPool<EnumeratorTracker> trackerPool)
		{
			m_nodePool = nodePool;
			m_enumeratorPool = enumeratorPool;
			m_trackerPool = trackerPool;
		}

		/// <summary>
		/// Inserts value after every entry that does not compare greater, so equal entries keep
		/// the order they were added in. Returns its node, which Remove takes.
		/// </summary>
		public Node AddSorted(T value, IComparer<T> comparer)
		{
			Node node = m_nodePool.New();
			node.Value = value;

			Node after = m_tail;
			while (after != null && comparer.Compare(after.Value, value) > 0)
			{
				after = after.Prev;
			}

			node.Prev = after;
			node.Next = (after != null) ? after.Next : m_head;
			if (node.Next != null)
			{
				node.Next.Prev = node;
			}
			else
			{
				m_tail = node;
			}
			if (after != null)
			{
				after.Next = node;
			}
			else
			{
				m_head = node;
			}
			return node;
		}

		/// <summary>
		/// Unlinks the node and hands it back to the pool. False when the node is not in this list.
		/// </summary>
		public bool Remove(Node node)
		{
			if (node == null || (node.Prev == null ? m_head != node : node.Prev.Next != node))
			{
				return false;
			}

			for (EnumeratorTracker tracker = m_trackers; tracker != null; tracker = tracker.Next)
			{
				tracker.Enumerator.OnRemoving(node);
			}

			if (node.Prev != null)
			{
				node.Prev.Next = node.Next;
			}
			else
			{
				m_head = node.Next;
			}
			if (node.Next != null)
			{
				node.Next.Prev = node.Prev;
			}
			else
			{
				m_tail = node.Prev;
			}

			node.Next = null;
			node.Prev = null;
			node.Value = default(T);
			m_nodePool.Free(node);
			return true;
		}

		public Enumerator Enumerate(EnumDirection direction)
		{
			EnumeratorTracker tracker = m_trackerPool.New();
			Enumerator enumerator = m_enumeratorPool.New();
			enumerator.Begin(this, tracker);
			tracker.Enumerator = enumerator;
			tracker.Next = m_trackers;
			m_trackers = tracker;
			return enumerator;
		}

		private void endEnumeration(Enumerator enumerator, EnumeratorTracker tracker)
		{
			EnumeratorTracker prev = null;
			for (EnumeratorTracker current = m_trackers; current != null; prev = current, current = current.Next)
			{
				if (current == tracker)
				{
					if (prev != null)
					{
						prev.Next = current.Next;
					}
					else
					{
						m_trackers = current.Next;
					}
					break;
				}
			}
			tracker.Enumerator = null;
			tracker.Next = null;
			m_trackerPool.Free(tracker);
			m_enumeratorPool.Free(enumerator);
		}
	}
}
