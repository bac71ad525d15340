using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Scales a transform's local scale from what it is when the tween starts running (after any
	/// delay) to TargetScale. Value runs from 0 to 1 (eased).
	/// </summary>
	public class ScaleTween : Tween
	{
		public struct ScaleSettings
		{
			public Transform Transform;
			public Vector3 TargetScale;

			/// <summary>
			/// Duration, delay, ease and callbacks; ValueStart and ValueEnd are ignored.
			/// </summary>
			public Tween.Settings TweenSettings;
		}

		private ScaleSettings m_scaleSettings;
		private Vector3 m_start;

		internal ScaleTween(ScaleSettings settings)
		{
			m_scaleSettings = settings;
		}

		protected override void onRunning()
		{
			if (m_scaleSettings.Transform != null)
				m_start = m_scaleSettings.Transform.localScale;
		}

		/// <summary>
		/// A destroyed transform is left alone; the tween still runs its time and callbacks.
		/// </summary>
		protected override void applyValue()
		{
			if (m_scaleSettings.Transform == null)
				return;

			m_scaleSettings.Transform.localScale = m_start * (1f - Value) + m_scaleSettings.TargetScale * Value;
		}
	}
}
