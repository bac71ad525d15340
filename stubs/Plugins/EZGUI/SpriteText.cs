// Stand-in for the sprite-UI kit's SpriteText: a text label that keeps its text, colour, size, anchor, alignment, wrap width and clipping; nothing is drawn.
using UnityEngine;

/// <summary>
/// A text label. Text is kept as set, inline colour tags (`[#RRGGBBAA]`, `RGBA(r, g, b, a)`) included.
/// </summary>
public class SpriteText : MonoBehaviour
{
    public enum Anchor_Pos
    {
        Upper_Left,
        Upper_Center,
        Upper_Right,
        Middle_Left,
        Middle_Center,
        Middle_Right,
        Lower_Left,
        Lower_Center,
        Lower_Right
    }

    public enum Alignment_Type
    {
        Left,
        Center,
        Right
    }

    /// <summary>World-unit height of one line.</summary>
    public float characterSize = 1f;

    /// <summary>Width at which lines wrap; 0 means no wrapping.</summary>
    public float maxWidth;

    /// <summary>Where the transform's origin sits on the text block.</summary>
    public Anchor_Pos anchor;

    public Alignment_Type alignment;

    /// <summary>While set, only the part inside ClippingRect is shown.</summary>
    public bool Clipped;

    /// <summary>The world-space rectangle the text is cut to while Clipped.</summary>
    public Rect3D ClippingRect;

    private string m_text = string.Empty;
    private Color m_color = Color.white;

    /// <summary>Null is kept as the empty string.</summary>
    public string Text
    {
        get { return m_text; }
        set { m_text = value ?? string.Empty; }
    }

    public Color Color
    {
        get { return m_color; }
        set { SetColor(value); }
    }

    public void SetColor(Color color)
    {
        m_color = color;
    }

    public void SetCharacterSize(float size)
    {
        characterSize = size;
    }

    public void SetAnchor(Anchor_Pos anchorPos)
    {
        anchor = anchorPos;
    }

    public void SetAlignment(Alignment_Type alignmentType)
    {
        alignment = alignmentType;
    }
}
