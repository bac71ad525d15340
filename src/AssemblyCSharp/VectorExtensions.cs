using UnityEngine;

namespace AssemblyCSharp
{
	public static class VectorExtensions
	{
		public static Vector2 ToVector2 (this Vector3 vector)
		{
			// Drops z and keeps x and y as they are.
			Vector2 vector2 = new Vector2(vector.x, vector.y);
			return vector2;
		}

		public static Vector3 Abs (this Vector3 vector)
		{
			return new Vector3 (Mathf.Abs (vector.x), Mathf.Abs (vector.y), Mathf.Abs (vector.z));
		}
	}
}
