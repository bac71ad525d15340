/*
 * Declares an empty public class with no fields or methods.
 */
using UnityEngine;


namespace AssemblyCSharp
{
	#region Public pan controller.
	public class PanController
	{
	}
	#endregion
}
