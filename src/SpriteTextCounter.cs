/*
 * Shows an integer in sprite text, either set at once or counted toward a target by a tween that
 * rewrites the text on each update. Any running count is killed first, so only one tween drives
 * the text at a time.
 */
using UnityEngine;
using AssemblyCSharp;

public class SpriteTextCounter : SpriteTextEx
{
	public bool DisplaySignPrefix = false;

	public float CountTimeInSeconds = 0.25f;
	public int TargetCount
	{
		get
		{
			return m_targetCount;
		}
	}

	int m_currentCount = 0;
	int m_targetCount = 0;
	Tween.IID m_countTweenId;
	Tween.TweenCallback m_onCountUpdate;
	Tween.TweenCallback m_onCountComplete;
	
	public bool IsTextNumeric()
	{
		int result = 0;
		return int.TryParse(Text, out result);
	}

	public void Set(int value)
	{
		if(m_countTweenId != Tween.IID.Invalid)
			TweenManager.Instance.Kill(ref m_countTweenId);

		m_targetCount = value;
		m_currentCount = m_targetCount;
		onCountUpdate(null, null);
	}

	public void CancelCount()
	{
		// Kills any running count and jumps straight to the target.
		Set(m_targetCount);
	}

	public void CountTo(int value)
	{
		if(m_countTweenId != Tween.IID.Invalid)
			TweenManager.Instance.Kill(ref m_countTweenId);

		m_targetCount = value;

		// The count starts from the number the text currently shows, so an interrupted count
		// resumes from the displayed value.
		m_currentCount = Text.ParseInt();

		if(m_onCountUpdate == null)
		{
			m_onCountUpdate = onCountUpdate;
			m_onCountComplete = onCountComplete;
		}

		Tween.Settings tweenSettings = new Tween.Settings();
		tweenSettings.ValueStart = m_currentCount;
		tweenSettings.ValueEnd = m_targetCount;
		tweenSettings.DurationInSeconds = CountTimeInSeconds;
		tweenSettings.OnUpdate = m_onCountUpdate;
		tweenSettings.OnComplete = m_onCountComplete;

		m_countTweenId = TweenManager.Instance.StartTween(tweenSettings);
	}

	void onCountUpdate(Tween tween, object param)
	{
		if(tween != null)
			m_currentCount = (int)tween.Value;

		string text = m_currentCount.ToIntDisplayString(NumberExtensions.DisplayOption.None);
		
		// Only positive counts get a leading plus; zero and negative counts show the formatted
		// text alone.
		if(DisplaySignPrefix && (m_currentCount != 0))
		{
			Text = (m_currentCount > 0)? "+" + text : text;
		}
		else
		{
			Text = text;
		}
	}

	void onCountComplete(Tween tween, object param)
	{
		m_countTweenId = Tween.IID.Invalid;

		onCountUpdate(tween, param);
	}
}
