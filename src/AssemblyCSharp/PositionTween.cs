using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Moves a transform from where it is when the tween starts running to a destination, in world
	/// or local space. Value runs from 0 to 1 (eased); the Back eases overshoot the destination on
	/// the way.
	/// </summary>
	public class PositionTween : Tween
	{
		public enum Space
		{
			Global,
			Local
		}

		public struct PositionSettings
		{
			public Vector3 Destination;
			public Space Space;
			public Transform Transform;

			/// <summary>
			/// Duration, delay, ease and callbacks; ValueStart and ValueEnd are ignored.
			/// </summary>
			public Tween.Settings TweenSettings;
		}

		private PositionSettings m_positionSettings;
		private Vector3 m_start;

		internal PositionTween(PositionSettings settings)
		{
			m_positionSettings = settings;
		}

		protected override void onRunning()
		{
			Transform transform = m_positionSettings.Transform;
			if (transform != null)
				m_start = m_positionSettings.Space == Space.Global ? transform.position : transform.localPosition;
		}

		/// <summary>
		/// A destroyed transform is left alone; the tween still runs its time and callbacks.
		/// </summary>
		protected override void applyValue()
		{
			Transform transform = m_positionSettings.Transform;
			if (transform == null)
				return;

			Vector3 position = m_start * (1f - Value) + m_positionSettings.Destination * Value;
			if (m_positionSettings.Space == Space.Global)
				transform.position = position;
			else
				transform.localPosition = position;
		}
	}
}
