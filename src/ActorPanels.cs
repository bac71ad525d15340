using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// What the player's panels do to an actor they show.
/// </summary>
public partial class Actor
{
    private bool m_lightingDisabled;

    /// <summary>
    /// Whether the light of the map falls on the actor; it is switched off while a panel shows
    /// the actor in its own colours.
    /// </summary>
    public bool IsLightingEnabled
    {
        get { return !m_lightingDisabled; }
    }

    public void EnableLighting(bool enable)
    {
        m_lightingDisabled = !enable;
    }

    public void ChangeOrientation(Map.Direction direction)
    {
        m_orientation = direction;
    }

    /// <summary>
    /// Moves the actor's object, and with recursive everything below it, to the layer. Returns the
    /// object's own layer from before.
    /// </summary>
    public int SwitchToLayer(Render.Layer layer, bool recursive = false)
    {
        return gameObject.SwitchToLayer(layer, recursive);
    }
}
