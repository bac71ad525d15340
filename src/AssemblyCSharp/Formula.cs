using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Computes a property's value from other values of the same collection; a Formula
	/// definition names one as its DefaultFormulaValue.
	/// </summary>
	public abstract class Formula : MonoBehaviour
	{
		public enum ResultType
		{
			Int,
			Float,
			Time,
		}

		/// <summary>
		/// The type of the value Evaluate fills in.
		/// </summary>
		public ResultType Result;

		/// <summary>
		/// False when the collection lacks what the formula needs.
		/// </summary>
		public abstract bool Evaluate(PropertyCollection collection, out PropertyCollection.PropertyValue value, PropertyParam param0, PropertyParam param1);
	}
}
