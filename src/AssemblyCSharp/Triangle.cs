/*
 * Interpolates texture coordinates at a point of a 3D triangle from barycentric area weights.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public static class Triangle
	{
		// Algorithm taken from: https://math.stackexchange.com/questions/2081571/interpolate-texture-coordinates-within-2d-triangle
		public static Vector2 InterpolateUV (Vector3 pointInTriangle, Vector3 p0, Vector2 uv0, Vector3 p1, Vector2 uv1, Vector3 p2, Vector2 uv2)
		{
			Vector3 P0toPInTriangle = p0 - pointInTriangle;
			Vector3 P1toPInTriangle = p1 - pointInTriangle;
			Vector3 P2toPInTriangle = p2 - pointInTriangle;

			// Twice the triangle's area; each sub-triangle area over it weights the opposite
			// vertex.
			float areaTotal = Vector3.Cross(p0 - p1, p0 - p2).magnitude;
			// Magnitudes drop sign, so weights sum to 1 only for points inside the triangle; at p0
			// the weights are 1, 0, 0.
			float areaA = Vector3.Cross(P1toPInTriangle, P2toPInTriangle).magnitude / areaTotal;
			float areaB = Vector3.Cross(P2toPInTriangle, P0toPInTriangle).magnitude / areaTotal;
			float areaC = Vector3.Cross(P0toPInTriangle, P1toPInTriangle).magnitude / areaTotal;

			Vector2 uvInTriangle = uv0 * areaA + uv1 * areaB + uv2 * areaC;
			return uvInTriangle;
		}
	}
}
