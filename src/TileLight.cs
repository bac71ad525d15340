using UnityEngine;

/// <summary>
/// A light on an actor: it lights the map tiles within its radius in its colour.
/// </summary>
public class TileLight : MonoBehaviour
{
    public Color Color = Color.white;

    public int RadiusInTiles;

    /// <summary>
    /// Takes the colour and radius of the other light.
    /// </summary>
    public void Copy(TileLight other)
    {
        if (other == null)
        {
            Debug.LogError("No light to copy to " + this);
            return;
        }
        Color = other.Color;
        RadiusInTiles = other.RadiusInTiles;
    }
}
