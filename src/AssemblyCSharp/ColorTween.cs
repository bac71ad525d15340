using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Sets a colorable's colour, alpha included, from Start to End. Value runs from 0 to 1 (eased).
	/// </summary>
	public class ColorTween : Tween
	{
		public struct ColorSettings
		{
			public IColorable Colorable;
			public Color Start;
			public Color End;

			/// <summary>
			/// Duration, delay, ease and callbacks; ValueStart and ValueEnd are ignored.
			/// </summary>
			public Tween.Settings TweenSettings;
		}

		private ColorSettings m_colorSettings;

		internal ColorTween(ColorSettings settings)
		{
			m_colorSettings = settings;
		}

		/// <summary>
		/// A missing or destroyed colorable is left alone; the tween still runs its time and
		/// callbacks.
		/// </summary>
		protected override void applyValue()
		{
			IColorable colorable = m_colorSettings.Colorable;
			if (colorable == null || (colorable is UnityEngine.Object target && target == null))
				return;

			Color start = m_colorSettings.Start;
			Color end = m_colorSettings.End;
			float t = Value;
			float startWeight = 1f - t;
			colorable.ColorableSetColor(new Color(start.r * startWeight + end.r * t, start.g * startWeight + end.g * t, start.b * startWeight + end.b * t, start.a * startWeight + end.a * t));
		}
	}
}
