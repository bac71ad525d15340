/*
 * Keeps a doubly linked list whose links live inside the nodes themselves, so adding and removing
 * never allocates. As a struct, it must be held in a field and changed in place, because a copy
 * keeps its own head, tail and count.
 */
namespace AssemblyCSharp
{	
    public struct IntrusiveLinkedList<NodeType> where NodeType : IntrusiveLinkedListNode<NodeType>
	{
		private NodeType m_head;
		private NodeType m_tail;
		
		private int m_count;
		
		public NodeType Head { get { return m_head; } }
		public NodeType Tail { get { return m_tail; } }
		public int Count { get { return m_count; } }
		
		public void AddLast( NodeType node )
		{
			node.Prev = m_tail;
			node.Next = null;
			
			if (m_tail != null)
				m_tail.Next = node;
			m_tail = node;
			
			if (m_head == null)
				m_head = node;
			
			m_count++;
		}
		
		public void AddFirst( NodeType node )
		{
			node.Prev = null;
			node.Next = m_head;
			
			if (m_head != null)
				m_head.Prev = node;
			m_head = node;
			
			if (m_tail == null)
				m_tail = node;
			
			m_count++;
		}
		
		/// <summary>
		/// Unlinks in constant time by patching the neighbours; a node with no Prev is taken to be
		/// the head, and one with no Next the tail.
		/// </summary>
		public void Remove( NodeType node )
		{			
			if (node.Prev != null)
				node.Prev.Next = node.Next;
			else
				m_head = node.Next;
				
			if (node.Next != null)
				node.Next.Prev = node.Prev;
			else
				m_tail = node.Prev;
			
			m_count--;
		}	
	}	
}
