using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// The game's packed sprite: the kit sprite plus fading, tinting and bounds. The sprite is centred
/// on its transform, width by height in its own space. Alpha lives in the sprite's colour.
/// </summary>
public class PackedSpriteEx : PackedSprite, IFadable, IColorable
{
    public Transform Trans
    {
        get { return transform; }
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

    public void ColorableSetColor(Color color)
    {
        SetColor(color);
    }

    /// <summary>
    /// Sets the colour but keeps the current alpha, so a tint never undoes a fade.
    /// </summary>
    public void ColorSetColorNoAlpha(Color color)
    {
        color.a = Color.a;
        SetColor(color);
    }

    /// <summary>
    /// The sprite's rectangle in its own space: centred on the origin, flat in z.
    /// </summary>
    public Bounds LocalBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(width, height, 0f));
    }

    /// <summary>
    /// The world-space box around the sprite's four corners, so rotation and scale are taken into
    /// account.
    /// </summary>
    public Bounds DrawableWorldBounds()
    {
        Vector3[] corners = worldCorners();
        Bounds bounds = new Bounds(corners[0], Vector3.zero);
        for (int i = 1; i < corners.Length; i++)
            bounds.Encapsulate(corners[i]);
        return bounds;
    }

    /// <summary>
    /// The box around the sprite's corners as seen by the camera, in screen pixels (z is the depth
    /// in front of the camera).
    /// </summary>
    public Bounds DrawableScreenBounds(Camera camera)
    {
        Vector3[] corners = worldCorners();
        Bounds bounds = new Bounds(camera.WorldToScreenPoint(corners[0]), Vector3.zero);
        for (int i = 1; i < corners.Length; i++)
            bounds.Encapsulate(camera.WorldToScreenPoint(corners[i]));
        return bounds;
    }

    private Vector3[] worldCorners()
    {
        float halfWidth = width * 0.5f;
        float halfHeight = height * 0.5f;
        Transform trans = Trans;
        return new Vector3[]
        {
            trans.TransformPoint(new Vector3(-halfWidth, -halfHeight, 0f)),
            trans.TransformPoint(new Vector3(halfWidth, -halfHeight, 0f)),
            trans.TransformPoint(new Vector3(-halfWidth, halfHeight, 0f)),
            trans.TransformPoint(new Vector3(halfWidth, halfHeight, 0f)),
        };
    }
}
