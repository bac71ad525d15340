using System;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// A value eased from Settings.ValueStart to Settings.ValueEnd over Settings.DurationInSeconds,
	/// after waiting Settings.DelayInSeconds. TweenManager starts and advances tweens each frame;
	/// the subclasses apply the value to a target. A finished or killed tween is dropped and its id
	/// is never used again.
	/// </summary>
	public class Tween
	{
		/// <summary>
		/// Ids count up from 1 and are never reused, so a stale id never names a newer tween.
		/// </summary>
		public enum IID
		{
			Invalid = 0,
		}

		public enum Ease
		{
			Linear,
			BackIn,
			BackOut,
			BackInOut,
			CubicOut,
			ExpoIn,
			ExpoOut,
			SineIn,
			SineOut
		}

		public delegate void TweenCallback(Tween tween, object param);

		public struct Settings
		{
			public float ValueStart;
			public float ValueEnd;
			public float DurationInSeconds;
			public float DelayInSeconds;
			public Ease Ease;

			/// <summary>
			/// Called after every step once the delay is over, the last step included, with Value
			/// already updated. The param is null.
			/// </summary>
			public TweenCallback OnUpdate;

			/// <summary>
			/// Called once, after the last OnUpdate, when Value is ValueEnd. Not called for a killed
			/// tween.
			/// </summary>
			public TweenCallback OnComplete;

			public object OnCompleteParam;
		}

		/// <summary>
		/// Seconds of rounding allowed when the frame times add up to the delay or the duration, so
		/// 30 frames of 1/60 s make a 0.5 s tween.
		/// </summary>
		private const double kTimeEpsilon = 0.0001;

		private const float kBack = 1.70158f;
		private const float kBackInOut = kBack * 1.525f;

		private IID m_id;
		private Settings m_settings;
		private float m_value;
		private double m_elapsedSeconds;
		private bool m_running;
		private bool m_finished;

		public IID Id
		{
			get { return m_id; }
		}

		public float Value
		{
			get { return m_value; }
		}

		internal bool IsFinished
		{
			get { return m_finished; }
		}

		internal void Begin(IID id, Settings settings)
		{
			m_id = id;
			m_settings = settings;
			m_value = settings.ValueStart;
		}

		/// <summary>
		/// Stops the tween where it is; OnComplete is not called.
		/// </summary>
		internal void Kill()
		{
			m_finished = true;
		}

		/// <summary>
		/// Moves the tween on by deltaTime: nothing happens until the delay is over, then each call
		/// sets Value, applies it (see applyValue) and calls OnUpdate, and the call that reaches the
		/// duration sets Value to ValueEnd exactly and calls OnComplete.
		/// </summary>
		internal void Advance(float deltaTime)
		{
			if (m_finished)
				return;

			m_elapsedSeconds += deltaTime;
			if (m_elapsedSeconds < m_settings.DelayInSeconds - kTimeEpsilon)
				return;

			if (!m_running)
			{
				m_running = true;
				onRunning();
			}

			double activeSeconds = m_elapsedSeconds - m_settings.DelayInSeconds;
			bool done = activeSeconds >= m_settings.DurationInSeconds - kTimeEpsilon;
			if (done)
			{
				m_value = m_settings.ValueEnd;
			}
			else
			{
				float t = Mathf.Clamp((float)(activeSeconds / m_settings.DurationInSeconds), 0f, 1f);
				m_value = m_settings.ValueStart + (m_settings.ValueEnd - m_settings.ValueStart) * ease(m_settings.Ease, t);
			}

			applyValue();
			if (m_finished)
				return;

			if (m_settings.OnUpdate != null)
				m_settings.OnUpdate(this, null);

			// Marked before the callback, so the callback may start or kill tweens freely and an
			// exception in it cannot make the completion run twice.
			if (done && !m_finished)
			{
				m_finished = true;
				if (m_settings.OnComplete != null)
					m_settings.OnComplete(this, m_settings.OnCompleteParam);
			}
		}

		/// <summary>
		/// Called once, when the delay is over and before the first step: where a subclass reads the
		/// target's current state to tween from.
		/// </summary>
		protected virtual void onRunning()
		{
		}

		/// <summary>
		/// Called on every step after Value is set, before OnUpdate: where a subclass applies it.
		/// </summary>
		protected virtual void applyValue()
		{
		}

		/// <summary>
		/// Maps linear progress t in [0, 1] to eased progress; the Back eases overshoot, so the
		/// result can leave [0, 1] on the way.
		/// </summary>
		private static float ease(Ease ease, float t)
		{
			switch (ease)
			{
			case Ease.BackIn:
				return (kBack + 1f) * t * t * t - kBack * t * t;
			case Ease.BackOut:
				{
					float u = t - 1f;
					return 1f + (kBack + 1f) * u * u * u + kBack * u * u;
				}
			case Ease.BackInOut:
				{
					float u = 2f * t;
					if (u < 1f)
						return u * u * ((kBackInOut + 1f) * u - kBackInOut) * 0.5f;
					u -= 2f;
					return (u * u * ((kBackInOut + 1f) * u + kBackInOut) + 2f) * 0.5f;
				}
			case Ease.CubicOut:
				{
					float u = 1f - t;
					return 1f - u * u * u;
				}
			case Ease.ExpoIn:
				return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * t - 10.0);
			case Ease.ExpoOut:
				return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
			case Ease.SineIn:
				return 1f - (float)Math.Cos(t * Math.PI * 0.5);
			case Ease.SineOut:
				return (float)Math.Sin(t * Math.PI * 0.5);
			default:
				return t;
			}
		}
	}
}
