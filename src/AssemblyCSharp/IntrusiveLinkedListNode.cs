namespace AssemblyCSharp
{
	/// <summary>
	/// Base class that gives each node its own Next and Prev links.
	/// </summary>
	public class IntrusiveLinkedListNode<NodeType> where NodeType : class
	{
		public NodeType Next;
		public NodeType Prev;
	}
}
