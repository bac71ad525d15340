// Stand-in for the sprite-UI kit's SpriteRoot: the base of its sprites and controls, keeping their size and colour; nothing is drawn.
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
    /// <summary>World-unit width of the sprite.</summary>
    public float width;

    /// <summary>World-unit height of the sprite.</summary>
    public float height;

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
