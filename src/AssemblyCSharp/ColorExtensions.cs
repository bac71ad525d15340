/*
 * Adds a Color extension that computes the RGB-to-HSV hue from the largest and smallest channels,
 * scaled to 0..1.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public static class ColorExtensions
	{
		/// <summary>
		/// The hue in 0..1 (red 0, green 1/3, blue 2/3); 0 for greys.
		/// </summary>
		public static float GetHue(this Color color)
		{
			float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
			float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
			float delta = max - min;
			if (delta <= 0f)
			{
				return 0f;
			}
			float hue;
			if (max == color.r)
			{
				hue = (color.g - color.b) / delta;
			}
			else if (max == color.g)
			{
				hue = 2f + (color.b - color.r) / delta;
			}
			else
			{
				hue = 4f + (color.r - color.g) / delta;
			}
			hue /= 6f;
			// A negative red-branch hue wraps: (1, 0, 0.5) gives -0.5/6, returned as about 0.917.
			return (hue < 0f) ? hue + 1f : hue;
		}
	}
}
