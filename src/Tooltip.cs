using System;
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// A tooltip window: a column of text lines over a background. TooltipManager.CreateTooltip makes
/// it empty and hidden; lines are added, Size lays them out and Show makes it visible. The
/// tooltip's origin is its top left corner and the lines run down from it. Nothing is drawn: each
/// line keeps its text, colour, indent, icons and alignment.
/// </summary>
public class Tooltip : MonoBehaviour, IFadable
{
    public enum Alignment
    {
        Left,
        Center,
        Right
    }

    public class Settings
    {
        /// <summary>
        /// Character size of the line text.
        /// </summary>
        public float TextSize = 1f;

        /// <summary>
        /// For a tooltip laid over a panel that has its own background.
        /// </summary>
        public bool HiddenBackground;
    }

    private TooltipManager m_manager;
    private Settings m_settings;
    private List<TooltipLine> m_lines = new List<TooltipLine>();
    private Color m_currentColor;
    private SpriteTextEx.TextAlignment m_textAlignment = SpriteTextEx.TextAlignment.Left;
    private PackedSpriteEx m_background;
    private float m_alpha = 1f;

    /// <summary>
    /// The colour of a line added without one. Values embedded in a line's text return to it.
    /// </summary>
    public Color CurrentColor
    {
        get { return m_currentColor; }
    }

    public int NumLines
    {
        get { return m_lines.Count; }
    }

    /// <summary>
    /// Called once by TooltipManager.CreateTooltip: builds the background and hides the window.
    /// </summary>
    public void Initialize(TooltipManager manager, Settings settings)
    {
        m_manager = manager;
        m_settings = settings;
        m_currentColor = manager.ColorText;

        GameObject backgroundObject = new GameObject("Background");
        backgroundObject.layer = gameObject.layer;
        backgroundObject.transform.SetParent(transform, false);
        m_background = backgroundObject.AddComponent<PackedSpriteEx>();
        m_background.SetColor(manager.ColorBackground);
        backgroundObject.SetActive(!settings.HiddenBackground);

        gameObject.SetActive(false);
    }

    public TooltipLine AddTextLine(string text, int indent = 0)
    {
        return AddTextLine(text, m_currentColor, indent);
    }

    /// <summary>
    /// Adds a line below the others. It is placed by the next Size.
    /// </summary>
    public TooltipLine AddTextLine(string text, Color color, int indent = 0)
    {
        GameObject lineObject = new GameObject("TooltipLine" + m_lines.Count);
        lineObject.layer = gameObject.layer;
        lineObject.transform.SetParent(transform, false);
        TooltipLine line = lineObject.AddComponent<TooltipLine>();
        line.Initialize(m_manager, text, color, indent, m_settings.TextSize, m_textAlignment);
        if (m_alpha != 1f)
        {
            line.FadableSetAlpha(m_alpha);
        }
        m_lines.Add(line);
        return line;
    }

    /// <summary>
    /// Null when the index is out of range.
    /// </summary>
    public TooltipLine GetLine(int index)
    {
        if (index < 0 || index >= m_lines.Count)
        {
            return null;
        }
        return m_lines[index];
    }

    /// <summary>
    /// The alignment of the text within the labels of lines added from now on.
    /// </summary>
    public void SetTextAlignment(SpriteTextEx.TextAlignment textAlignment)
    {
        m_textAlignment = textAlignment;
    }

    /// <summary>
    /// Lays the lines out top down, LineSpacing apart, inside a Margin, and fits the background
    /// around them. A line is placed by its own alignment if it has one, else by this one. Left
    /// moves a line in by IndentWidth per indent; Center and Right place it within the widest line
    /// and ignore the indent.
    /// </summary>
    public void Size(Alignment alignment)
    {
        float margin = m_manager.Margin;
        float contentWidth = 0f;
        for (int i = 0; i < m_lines.Count; i++)
        {
            float lineWidth = m_lines[i].GetLocalBounds().Width();
            if (getLineAlignment(m_lines[i], alignment) == Alignment.Left)
            {
                lineWidth += indentOffset(m_lines[i]);
            }
            contentWidth = Mathf.Max(contentWidth, lineWidth);
        }

        float y = -margin;
        for (int i = 0; i < m_lines.Count; i++)
        {
            TooltipLine line = m_lines[i];
            Bounds bounds = line.GetLocalBounds();
            float x = margin;
            switch (getLineAlignment(line, alignment))
            {
                case Alignment.Left:
                    x += indentOffset(line);
                    break;
                case Alignment.Center:
                    x += (contentWidth - bounds.Width()) * 0.5f;
                    break;
                case Alignment.Right:
                    x += contentWidth - bounds.Width();
                    break;
            }
            // The line's top edge goes at y.
            line.transform.localPosition = new Vector3(x, y - bounds.max.y, 0f);
            y -= bounds.Height();
            if (i < m_lines.Count - 1)
            {
                y -= m_manager.LineSpacing;
            }
        }

        float width = contentWidth + margin * 2f;
        float height = -y + margin;
        m_background.width = width;
        m_background.height = height;
        m_background.transform.localPosition = new Vector3(width * 0.5f, -height * 0.5f, 0f);
    }

    /// <summary>
    /// Makes the window visible. With fadeIn it fades in from transparent over the manager's
    /// FadeInSeconds; otherwise it appears at once.
    /// </summary>
    public void Show(bool fadeIn)
    {
        gameObject.SetActive(true);
        if (fadeIn)
        {
            FadableSetAlpha(0f);
            FadableManager.FadeSettings settings = new FadableManager.FadeSettings();
            settings.FadeTime = TimeSpan.FromSeconds(m_manager.FadeInSeconds);
            FadableManager.Instance.AlphaIn(this, settings);
        }
    }

    /// <summary>
    /// Hidden at once and destroyed, with its lines, at the end of the frame.
    /// </summary>
    public void DestroyTooltip()
    {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    /// <summary>
    /// Sets the alpha of every part: background, text and icons.
    /// </summary>
    public void FadableSetAlpha(float alpha)
    {
        m_alpha = alpha;
        m_background.FadableSetAlpha(alpha * m_manager.ColorBackground.a);
        for (int i = 0; i < m_lines.Count; i++)
        {
            m_lines[i].FadableSetAlpha(alpha);
        }
    }

    public float FadableGetAlpha()
    {
        return m_alpha;
    }

    private static Alignment getLineAlignment(TooltipLine line, Alignment alignment)
    {
        return line.LineAlignment.HasValue ? line.LineAlignment.Value : alignment;
    }

    private float indentOffset(TooltipLine line)
    {
        return line.Indent * m_manager.IndentWidth;
    }
}
