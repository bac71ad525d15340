using System;
using System.Text.RegularExpressions;
using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// The game's text label: the kit label plus its own alignment and anchor names, measuring,
/// fading, tinting, a type-in reveal and a colour pulse. Alpha lives in the text colour.
/// </summary>
public class SpriteTextEx : SpriteText, IFadable, IColorable
{
    /// <summary>
    /// In the order of the kit's Alignment_Type.
    /// </summary>
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// In the order of the kit's Anchor_Pos.
    /// </summary>
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    /// <summary>
    /// Width of one character as a share of the character size, for measuring.
    /// </summary>
    private const float kCharacterWidth = 0.5f;

    /// <summary>
    /// Inline colour tags, which take no room: `[#RRGGBBAA]` and the engine's `RGBA(r, g, b, a)`.
    /// </summary>
    private static readonly Regex s_colorTag = new Regex(@"\[#[0-9A-Fa-f]{8}\]|RGBA\([^)]*\)");

    private Tween.IID m_typeInTweenId;
    private string m_typeInText;
    private Tween.TweenCallback m_onTypeInComplete;

    private ColorPulse m_pulse;

    /// <summary>
    /// The text as it reads, without its colour tags.
    /// </summary>
    public string PlainText
    {
        get { return s_colorTag.Replace(Text, string.Empty); }
    }

    public void SetTextAlignment(TextAlignment textAlignment)
    {
        SetAlignment((Alignment_Type)textAlignment);
    }

    public void SetTextAnchor(TextAnchor textAnchor)
    {
        SetAnchor((Anchor_Pos)textAnchor);
    }

    public void SetMaxWidth(float width)
    {
        maxWidth = width;
    }

    /// <summary>
    /// The text block in the label's own space, placed by its anchor. Characters are measured as
    /// half the character size wide and lines as the character size high; colour tags take no
    /// room, and a line wider than a positive maxWidth wraps. Empty text has empty bounds.
    /// </summary>
    public Bounds DrawableLocalBounds()
    {
        if (string.IsNullOrEmpty(Text))
            return new Bounds(Vector3.zero, Vector3.zero);

        string[] lines = PlainText.Split('\n');
        float characterWidth = characterSize * kCharacterWidth;
        float width = 0f;
        int lineCount = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            float lineWidth = lines[i].Length * characterWidth;
            int rows = 1;
            if (maxWidth > 0f && lineWidth > maxWidth)
            {
                rows = (int)Math.Ceiling(lineWidth / maxWidth);
                lineWidth = maxWidth;
            }
            width = Mathf.Max(width, lineWidth);
            lineCount += rows;
        }
        float height = lineCount * characterSize;

        // The anchor is the point of the block at the origin: Upper_Left puts the block right of and
        // below the origin, Lower_Right left of and above it.
        int column = (int)anchor % 3;
        int row = (int)anchor / 3;
        Vector3 center = new Vector3((1 - column) * width * 0.5f, (row - 1) * height * 0.5f, 0f);
        return new Bounds(center, new Vector3(width, height, 0f));
    }

    public void ColorableSetColor(Color color)
    {
        SetColor(color);
    }

    public void FadableSetAlpha(float alpha)
    {
        Color color = Color;
        color.a = alpha;
        SetColor(color);
    }

    public float FadableGetAlpha()
    {
        return Color.a;
    }

    /// <summary>
    /// Fades the text out from its current alpha over the given seconds.
    /// </summary>
    public void AlphaOut(float seconds)
    {
        FadableManager.FadeSettings settings = new FadableManager.FadeSettings();
        settings.FadeTime = TimeSpan.FromSeconds(seconds);
        FadableManager.Instance.AlphaOut(this, settings);
    }

    /// <summary>
    /// Fades the text in over the given seconds. With activate, the game object is switched on
    /// first and the fade starts from fully transparent; otherwise it starts from the current alpha.
    /// </summary>
    public void AlphaIn(float seconds, bool activate)
    {
        if (activate)
        {
            gameObject.SetActive(true);
            FadableSetAlpha(0f);
        }

        FadableManager.FadeSettings settings = new FadableManager.FadeSettings();
        settings.FadeTime = TimeSpan.FromSeconds(seconds);
        FadableManager.Instance.AlphaIn(this, settings);
    }

    /// <summary>
    /// Clears the label and reveals text charactersPerFrame characters each frame, then calls
    /// onComplete with the finished tween. A type-in already running is dropped without its
    /// callback.
    /// </summary>
    public void StartTypeIn(string text, int charactersPerFrame, Tween.TweenCallback onComplete)
    {
        if (m_typeInTweenId != Tween.IID.Invalid)
            TweenManager.Instance.Kill(ref m_typeInTweenId);

        m_typeInText = text ?? string.Empty;
        m_onTypeInComplete = onComplete;
        Text = string.Empty;

        Tween.Settings settings = new Tween.Settings();
        settings.ValueStart = 0f;
        settings.ValueEnd = m_typeInText.Length;
        settings.DurationInSeconds = charactersPerFrame > 0 ? m_typeInText.Length * Time.deltaTime / charactersPerFrame : 0f;
        settings.OnUpdate = onTypeInUpdate;
        settings.OnComplete = onTypeInComplete;
        m_typeInTweenId = TweenManager.Instance.StartTween(settings);
    }

    /// <summary>
    /// Shows the whole text of a running type-in at once and calls its callback, with a null
    /// tween. Does nothing when no type-in is running.
    /// </summary>
    public void CompleteTypeIn()
    {
        if (m_typeInTweenId == Tween.IID.Invalid)
            return;

        TweenManager.Instance.Kill(ref m_typeInTweenId);
        finishTypeIn(null);
    }

    /// <summary>
    /// Swings the text colour (not its alpha) between its colour at the start and color, seconds
    /// each way, until disabled. Enabling again restarts the pulse with the new colour.
    /// </summary>
    public void PulseColorEnable(Color color, float seconds)
    {
        if (m_pulse == null)
        {
            m_pulse = new ColorPulse(getColor, SetColor);
        }
        m_pulse.Start(color, seconds);
    }

    /// <summary>
    /// Returns the text to its colour from before the pulse: at once when immediate, else after the
    /// pulse has swung back.
    /// </summary>
    public void PulseColorDisable(bool immediate)
    {
        if (m_pulse != null)
        {
            m_pulse.Stop(immediate);
        }
    }

    private void onTypeInUpdate(Tween tween, object param)
    {
        int count = Mathf.Clamp((int)tween.Value, 0, m_typeInText.Length);
        Text = m_typeInText.Substring(0, count);
    }

    private void onTypeInComplete(Tween tween, object param)
    {
        m_typeInTweenId = Tween.IID.Invalid;
        finishTypeIn(tween);
    }

    private void finishTypeIn(Tween tween)
    {
        Text = m_typeInText;

        // Taken out before the call, so the callback may start another type-in.
        Tween.TweenCallback onComplete = m_onTypeInComplete;
        m_onTypeInComplete = null;
        m_typeInText = null;
        if (onComplete != null)
            onComplete(tween, null);
    }

    private Color getColor()
    {
        return Color;
    }
}
