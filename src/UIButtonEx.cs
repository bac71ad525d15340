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

    private ColorPulse m_pulse;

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
        if (m_pulse == null)
        {
            m_pulse = new ColorPulse(getColor, SetColor);
        }
        if (!enabled)
        {
            m_pulse.Stop(immediate);
        }
        else if (m_pulse.IsRunning)
        {
            m_pulse.Continue();
        }
        else
        {
            m_pulse.Start(s_pulseColor, kPulseHalfCycleSeconds);
        }
    }

    private Color getColor()
    {
        return Color;
    }
}
