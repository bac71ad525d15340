using System;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Fades an audio source in and out with a tween on its volume. A new fade replaces the one
	/// running.
	/// </summary>
	public class AudioSourceController
	{
		private AudioSource m_source;
		private Tween.IID m_fadeTweenId;
		private Tween.TweenCallback m_onFadeUpdate;
		private Tween.TweenCallback m_onFadeOutComplete;

		public AudioSourceController(AudioSource source)
		{
			m_source = source;
			m_onFadeUpdate = onFadeUpdate;
			m_onFadeOutComplete = onFadeOutComplete;
		}

		/// <summary>
		/// Starts the source from silence if it is not playing, and brings it to the volume.
		/// </summary>
		public void FadeIn(TimeSpan duration, float volume)
		{
			if (!m_source.isPlaying)
			{
				m_source.volume = 0f;
				m_source.Play();
			}
			fade(duration, volume, null);
		}

		/// <summary>
		/// Brings the source to silence, then stops it.
		/// </summary>
		public void FadeOut(TimeSpan duration)
		{
			fade(duration, 0f, m_onFadeOutComplete);
		}

		private void fade(TimeSpan duration, float volume, Tween.TweenCallback onComplete)
		{
			TweenManager tweens = TweenManager.Instance;
			tweens.Kill(ref m_fadeTweenId);
			Tween.Settings settings = new Tween.Settings();
			settings.ValueStart = m_source.volume;
			settings.ValueEnd = volume;
			settings.DurationInSeconds = (float)duration.TotalSeconds;
			settings.OnUpdate = m_onFadeUpdate;
			settings.OnComplete = onComplete;
			m_fadeTweenId = tweens.StartTween(settings);
		}

		private void onFadeUpdate(Tween tween, object param)
		{
			m_source.volume = tween.Value;
		}

		private void onFadeOutComplete(Tween tween, object param)
		{
			m_source.Stop();
		}
	}
}
