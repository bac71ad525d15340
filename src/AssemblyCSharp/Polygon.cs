/*
 * Even-odd ray-casting test of a point against a polygon given as a flat x,y float array.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public static class Polygon
	{
		public static bool PointInside(Vector2 point, float[] points, int numPoints)
		{
			bool isInside = false;
			// At least three vertices (six floats) are needed, otherwise the point counts as
			// outside.
			if (numPoints >= 6 && points != null && points.Length >= numPoints)
			{
				float x = point.x;
				float y = point.y;

				int i = 0;
				for (int j = numPoints - 2; i < numPoints; j = i, i += 2)
				{
					float x1 = points[i + 0];
					float y1 = points[i + 1];
					float x2 = points[j + 0];
					float y2 = points[j + 1];
					// Toggles on each edge a ray toward +x crosses; the straddle test keeps
					// horizontal edges out of the division.
					if ((y1 >= y) != (y2 >= y) && x <= (x2 - x1) * (y - y1) / (y2 - y1) + x1)
					{
						isInside = !isInside;
					}
				}
			}
			return isInside;
		}
	}
}
