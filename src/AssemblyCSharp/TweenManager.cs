using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Runs the game's tweens: each Update advances every active tween by Time.deltaTime, in the
	/// order they were started. A tween started during an Update (from a callback) takes its first
	/// step on the next frame. Finished and killed tweens are dropped.
	/// </summary>
	public class TweenManager : MonoBehaviour
	{
		private List<Tween> m_tweens = new List<Tween>();
		private int m_lastId;

		public static TweenManager Instance
		{
			get { return Director.Instance.TweenManager; }
		}

		public Tween.IID StartTween(Tween.Settings settings)
		{
			return start(new Tween(), settings);
		}

		public Tween.IID StartPositionTween(PositionTween.PositionSettings settings)
		{
			return start(new PositionTween(settings), unitSettings(settings.TweenSettings));
		}

		public Tween.IID StartScaleTween(ScaleTween.ScaleSettings settings)
		{
			return start(new ScaleTween(settings), unitSettings(settings.TweenSettings));
		}

		public Tween.IID StartRotationTween(RotationTween.RotationSettings settings)
		{
			return start(new RotationTween(settings), unitSettings(settings.TweenSettings));
		}

		public Tween.IID StartColorTween(ColorTween.ColorSettings settings)
		{
			return start(new ColorTween(settings), unitSettings(settings.TweenSettings));
		}

		/// <summary>
		/// Stops the tween without calling its OnComplete. An id that is Invalid, finished or
		/// already killed is ignored.
		/// </summary>
		public void Kill(Tween.IID id)
		{
			if (id == Tween.IID.Invalid)
				return;

			for (int i = 0; i < m_tweens.Count; i++)
			{
				if (m_tweens[i].Id == id)
				{
					m_tweens[i].Kill();
					return;
				}
			}
		}

		/// <summary>
		/// As Kill(id), then sets id to Invalid.
		/// </summary>
		public void Kill(ref Tween.IID id)
		{
			Kill(id);
			id = Tween.IID.Invalid;
		}

		void Update()
		{
			float deltaTime = Time.deltaTime;
			int count = m_tweens.Count;
			for (int i = 0; i < count; i++)
				m_tweens[i].Advance(deltaTime);

			for (int i = m_tweens.Count - 1; i >= 0; i--)
			{
				if (m_tweens[i].IsFinished)
					m_tweens.RemoveAt(i);
			}
		}

		private Tween.IID start(Tween tween, Tween.Settings settings)
		{
			m_lastId++;
			Tween.IID id = (Tween.IID)m_lastId;
			tween.Begin(id, settings);
			m_tweens.Add(tween);
			return id;
		}

		/// <summary>
		/// The target tweens ease their progress from 0 to 1 and apply it themselves.
		/// </summary>
		private static Tween.Settings unitSettings(Tween.Settings settings)
		{
			settings.ValueStart = 0f;
			settings.ValueEnd = 1f;
			return settings;
		}
	}
}
