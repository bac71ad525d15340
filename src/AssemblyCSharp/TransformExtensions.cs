using UnityEngine;

namespace AssemblyCSharp
{
	public static class TransformExtensions
	{
		/// <summary>
		/// Moves the transform to the point's world x and y, keeping its own z.
		/// </summary>
		public static void SetWorldXY(this Transform transform, Vector3 point)
		{
			transform.position = new Vector3(point.x, point.y, transform.position.z);
		}
	}
}
