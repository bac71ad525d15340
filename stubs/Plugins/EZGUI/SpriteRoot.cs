// Stand-in for the sprite-UI kit's SpriteRoot: the base of its sprites and controls, keeping their size, colour and clipping; nothing is drawn.
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
    /// <summary>World-unit width of the sprite.</summary>
    public float width;

    /// <summary>World-unit height of the sprite.</summary>
    public float height;

    /// <summary>While set, only the part inside ClippingRect is shown.</summary>
    public bool Clipped;

    /// <summary>The world-space rectangle the sprite is cut to while Clipped.</summary>
    public Rect3D ClippingRect;

    private Color m_color = Color.white;

    public Color Color
    {
        get { return m_color; }
        set { SetColor(value); }
    }

    public void SetColor(Color color)
    {
        m_color = color;
    }
}
