/*
 * Vector3 helpers that drop the z component or take componentwise absolute values.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public static class VectorExtensions
	{
		public static Vector2 ToVector2 (this Vector3 vector)
		{
			return new Vector2(vector.x, vector.y);
		}

		public static Vector3 Abs (this Vector3 vector)
		{
			return new Vector3 (Mathf.Abs (vector.x), Mathf.Abs (vector.y), Mathf.Abs (vector.z));
		}
	}
}
