using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Fades IFadables: each Update moves every active fade on by Time.deltaTime, linearly from the
	/// alpha the fadable had when the fade was asked for to 0 (AlphaOut) or 1 (AlphaIn). A fadable
	/// has at most one fade; a new one replaces the running one, whose callback is then never
	/// called.
	/// </summary>
	public class FadableManager : MonoBehaviour
	{
		public delegate void AlphaCallback(float alpha, IFadable fadable, object callbackParam);

		public struct FadeSettings
		{
			/// <summary>
			/// Wait before the alpha starts to change.
			/// </summary>
			public TimeSpan StartDelayTime;

			public TimeSpan FadeTime;

			/// <summary>
			/// Called once, with the final alpha, when the fade ends. Not called for a cancelled or
			/// replaced fade.
			/// </summary>
			public AlphaCallback OnComplete;

			public object OnCompleteParam;
		}

		/// <summary>
		/// A fade is a tween that sets the fadable's alpha on each step.
		/// </summary>
		private class Fade : Tween
		{
			public IFadable Fadable;
			public FadeSettings FadeSettings;

			/// <summary>
			/// A destroyed fadable ends the fade at once, without the callback.
			/// </summary>
			protected override void applyValue()
			{
				if (Fadable is UnityEngine.Object target && target == null)
				{
					Kill();
					return;
				}

				Fadable.FadableSetAlpha(Value);
			}
		}

		private List<Fade> m_fades = new List<Fade>();

		public static FadableManager Instance
		{
			get { return Director.Instance.FadableManager; }
		}

		public void AlphaOut(IFadable fadable, FadeSettings settings)
		{
			startFade(fadable, settings, 0f);
		}

		public void AlphaIn(IFadable fadable, FadeSettings settings)
		{
			startFade(fadable, settings, 1f);
		}

		/// <summary>
		/// Stops the fadable's fade, if any, leaving its alpha where it is; the callback is not
		/// called.
		/// </summary>
		public void Cancel(IFadable fadable)
		{
			for (int i = 0; i < m_fades.Count; i++)
			{
				if (ReferenceEquals(m_fades[i].Fadable, fadable))
					m_fades[i].Kill();
			}
		}

		void Update()
		{
			float deltaTime = Time.deltaTime;
			int count = m_fades.Count;
			for (int i = 0; i < count; i++)
				m_fades[i].Advance(deltaTime);

			for (int i = m_fades.Count - 1; i >= 0; i--)
			{
				if (m_fades[i].IsFinished)
					m_fades.RemoveAt(i);
			}
		}

		private void startFade(IFadable fadable, FadeSettings settings, float alphaEnd)
		{
			if (fadable == null)
			{
				Debug.LogError("No fadable to fade");
				return;
			}

			Cancel(fadable);

			Fade fade = new Fade();
			fade.Fadable = fadable;
			fade.FadeSettings = settings;

			Tween.Settings tweenSettings = new Tween.Settings();
			tweenSettings.ValueStart = fadable.FadableGetAlpha();
			tweenSettings.ValueEnd = alphaEnd;
			tweenSettings.DurationInSeconds = (float)settings.FadeTime.TotalSeconds;
			tweenSettings.DelayInSeconds = (float)settings.StartDelayTime.TotalSeconds;
			tweenSettings.OnComplete = onFadeComplete;
			tweenSettings.OnCompleteParam = fade;
			fade.Begin(Tween.IID.Invalid, tweenSettings);
			m_fades.Add(fade);
		}

		private static void onFadeComplete(Tween tween, object param)
		{
			Fade fade = (Fade)param;
			if (fade.FadeSettings.OnComplete != null)
				fade.FadeSettings.OnComplete(fade.Value, fade.Fadable, fade.FadeSettings.OnCompleteParam);
		}
	}
}
