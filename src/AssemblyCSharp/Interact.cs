namespace AssemblyCSharp
{
	/// <summary>
	/// How an actor was told to interact with a target, and how a tap picks among interactions.
	/// </summary>
	public class Interact
	{
		public enum Method
		{
			Invalid,
			Tap,
		}

		public enum Priority
		{
			None,
			Magic,
		}
	}
}
