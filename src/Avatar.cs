using UnityEngine;

/// <summary>
/// The drawn body of an agent, instanced from the agent's avatar prefab and hung under it. It can
/// give the agent a light and bring the agent's wardrobe.
/// </summary>
public class Avatar : MonoBehaviour
{
    /// <summary>
    /// The radius of the light the agent gets with this avatar; 0 or less gives none.
    /// </summary>
    public int LightRadiusInTiles;

    public Color LightColor = Color.white;

    /// <summary>
    /// Told once the avatar hangs under its agent; a plain avatar needs nothing more.
    /// </summary>
    public virtual void OnAvatarAttached(Agent agent)
    {
    }
}
