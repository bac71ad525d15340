using UnityEngine;

/// <summary>
/// The map's background art: floor and wall pieces.
/// </summary>
public class Background : MonoBehaviour
{
    /// <summary>
    /// How a wall is drawn: whole, cut away so what stands behind it shows, or as the front face.
    /// </summary>
    public enum State
    {
        Normal,
        Cutaway,
        Front,
    }
}
