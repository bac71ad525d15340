using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// The game's button: the kit button plus fading and a pulsing highlight. Alpha lives in the
/// button's colour.
/// </summary>
public class UIButtonEx : UIButton
{
    private const float kPulseHalfCycleSeconds = 0.5f;
    private static readonly Color s_pulseColor = Color.yellow;

    private Tween.IID m_pulseTweenId;
    private Color m_pulseBaseColor;
    private bool m_pulseTowardHighlight;
    private bool m_pulseStopping;

    public void FadableSetAlpha(float alpha)
    {
        Color color = Color;
        color.a = alpha;
        SetColor(color);
    }

    /// <summary>
    /// Swings the button's colour (not its alpha) between its colour at the start and a highlight,
    /// and back, until disabled. Disabling returns it to that colour: at once when immediate, else
    /// after the pulse has swung back. Enabling a pulsing button changes nothing.
    /// </summary>
    public void EnablePulse(bool enabled, bool immediate = false)
    {
        if (enabled)
        {
            m_pulseStopping = false;
            if (m_pulseTweenId == Tween.IID.Invalid)
            {
                m_pulseBaseColor = Color;
                startPulse(true);
            }
        }
        else if (m_pulseTweenId != Tween.IID.Invalid)
        {
            if (immediate)
            {
                TweenManager.Instance.Kill(ref m_pulseTweenId);
                setPulse(0f);
            }
            else
            {
                m_pulseStopping = true;
            }
        }
    }

    private void startPulse(bool towardHighlight)
    {
        m_pulseTowardHighlight = towardHighlight;
        Tween.Settings settings = new Tween.Settings();
        settings.ValueStart = towardHighlight ? 0f : 1f;
        settings.ValueEnd = towardHighlight ? 1f : 0f;
        settings.DurationInSeconds = kPulseHalfCycleSeconds;
        settings.OnUpdate = onPulseUpdate;
        settings.OnComplete = onPulseComplete;
        m_pulseTweenId = TweenManager.Instance.StartTween(settings);
    }

    private void onPulseUpdate(Tween tween, object param)
    {
        setPulse(tween.Value);
    }

    private void onPulseComplete(Tween tween, object param)
    {
        m_pulseTweenId = Tween.IID.Invalid;
        if (m_pulseStopping && !m_pulseTowardHighlight)
        {
            m_pulseStopping = false;
            return;
        }
        startPulse(!m_pulseTowardHighlight);
    }

    /// <summary>
    /// 0 is the base colour, 1 the highlight; alpha is left as it is.
    /// </summary>
    private void setPulse(float amount)
    {
        Color color = Color;
        float baseAmount = 1f - amount;
        color.r = m_pulseBaseColor.r * baseAmount + s_pulseColor.r * amount;
        color.g = m_pulseBaseColor.g * baseAmount + s_pulseColor.g * amount;
        color.b = m_pulseBaseColor.b * baseAmount + s_pulseColor.b * amount;
        SetColor(color);
    }
}
