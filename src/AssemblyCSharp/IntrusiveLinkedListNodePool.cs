/*
 * Recycles nodes through an intrusive free list so callers reuse objects instead of allocating
 * them. The constructor preallocates nodes. New takes the head of the free list, or allocates a
 * node when the list is empty. Free pushes the node back on the front, so the most recently freed
 * node is handed out next.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// An object pool that allocates objects from an intrusive linked list.
    /// </summary>
    public class IntrusiveLinkedListNodePool<NodeType>	where NodeType : IntrusiveLinkedListNode<NodeType>, new()
	{
		private IntrusiveLinkedList<NodeType> m_freeNodes = new IntrusiveLinkedList<NodeType>();
		
		private int m_numUsedNodes = 0;
		
		public IntrusiveLinkedListNodePool( int initialCapacity )
		{
			for (int ii = 0; ii < initialCapacity; ii++)
			{
				NodeType newNode = new NodeType();
				m_freeNodes.AddFirst(newNode);
			}
		}
		
		public int FreeCount { get { return m_freeNodes.Count; } }
		public int UsedCount { get { return m_numUsedNodes; } }
		
		public NodeType New()
		{
			NodeType node = m_freeNodes.Head;
			if (node != null)
				m_freeNodes.Remove(node);
			else
				node = new NodeType();

			m_numUsedNodes++;
			
			return node;
		}
		
		public void Free( NodeType node )
		{
			m_numUsedNodes--;
			m_freeNodes.AddFirst(node);
		}


	}
}
