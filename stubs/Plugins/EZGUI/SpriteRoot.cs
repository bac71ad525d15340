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

    /// <summary>
    /// Whether the camera sees the screen point on the sprite, which is width by height centred on
    /// its transform; depth is the sprite's distance in front of the camera there.
    /// </summary>
    public bool HitScreenPoint(Camera camera, Vector3 screenPoint, out float depth)
    {
        Vector3 a = camera.WorldToScreenPoint(transform.TransformPoint(new Vector3(-width * 0.5f, -height * 0.5f, 0f)));
        Vector3 b = camera.WorldToScreenPoint(transform.TransformPoint(new Vector3(width * 0.5f, height * 0.5f, 0f)));
        depth = camera.WorldToScreenPoint(transform.position).z;
        return screenPoint.x >= Mathf.Min(a.x, b.x) && screenPoint.x <= Mathf.Max(a.x, b.x) &&
            screenPoint.y >= Mathf.Min(a.y, b.y) && screenPoint.y <= Mathf.Max(a.y, b.y);
    }
}
