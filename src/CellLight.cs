using UnityEngine;

/// <summary>
/// The light that falls on a cell, on the cell's GameObject.
/// </summary>
public class CellLight : MonoBehaviour
{
    public Color Color = Color.white;

    /// <summary>
    /// The colour a surface of that colour shows in this light.
    /// </summary>
    public Color ApplyToSurface(Color surface)
    {
        return surface * Color;
    }
}
