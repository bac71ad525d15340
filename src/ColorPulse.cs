using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Swings a sprite's colour (not its alpha) between its colour when the pulse began and a pulse
/// colour, half a cycle each way, until stopped. The owner reads and writes the colour.
/// </summary>
public class ColorPulse
{
    public delegate Color ColorGetter();
    public delegate void ColorSetter(Color color);

    private ColorGetter m_getColor;
    private ColorSetter m_setColor;
    private Tween.IID m_tweenId;
    private Color m_baseColor;
    private Color m_pulseColor;
    private float m_halfCycleSeconds;
    private bool m_towardPulse;
    private bool m_stopping;

    public ColorPulse(ColorGetter getColor, ColorSetter setColor)
    {
        m_getColor = getColor;
        m_setColor = setColor;
    }

    public bool IsRunning { get { return m_tweenId != Tween.IID.Invalid; } }

    /// <summary>
    /// Starts pulsing toward color; a running pulse starts again from its base colour.
    /// </summary>
    public void Start(Color color, float halfCycleSeconds)
    {
        if (IsRunning)
        {
            TweenManager.Instance.Kill(ref m_tweenId);
            apply(0f);
        }
        else
        {
            m_baseColor = m_getColor();
        }
        m_pulseColor = color;
        m_halfCycleSeconds = halfCycleSeconds;
        m_stopping = false;
        startHalf(true);
    }

    /// <summary>
    /// Keeps a pulse that was asked to stop going.
    /// </summary>
    public void Continue()
    {
        m_stopping = false;
    }

    /// <summary>
    /// Back to the base colour: at once when immediate, else once the pulse has swung back.
    /// </summary>
    public void Stop(bool immediate)
    {
        if (!IsRunning)
        {
            return;
        }
        if (immediate)
        {
            TweenManager.Instance.Kill(ref m_tweenId);
            apply(0f);
        }
        else
        {
            m_stopping = true;
        }
    }

    private void startHalf(bool towardPulse)
    {
        m_towardPulse = towardPulse;
        Tween.Settings settings = new Tween.Settings();
        settings.ValueStart = towardPulse ? 0f : 1f;
        settings.ValueEnd = towardPulse ? 1f : 0f;
        settings.DurationInSeconds = m_halfCycleSeconds;
        settings.OnUpdate = onHalfUpdate;
        settings.OnComplete = onHalfComplete;
        m_tweenId = TweenManager.Instance.StartTween(settings);
    }

    private void onHalfUpdate(Tween tween, object param)
    {
        apply(tween.Value);
    }

    private void onHalfComplete(Tween tween, object param)
    {
        m_tweenId = Tween.IID.Invalid;
        if (m_stopping && !m_towardPulse)
        {
            m_stopping = false;
            return;
        }
        startHalf(!m_towardPulse);
    }

    /// <summary>
    /// 0 is the base colour, 1 the pulse colour; alpha is left as it is.
    /// </summary>
    private void apply(float amount)
    {
        Color color = m_getColor();
        float baseAmount = 1f - amount;
        color.r = m_baseColor.r * baseAmount + m_pulseColor.r * amount;
        color.g = m_baseColor.g * baseAmount + m_pulseColor.g * amount;
        color.b = m_baseColor.b * baseAmount + m_pulseColor.b * amount;
        m_setColor(color);
    }
}
