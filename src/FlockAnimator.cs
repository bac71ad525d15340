using UnityEngine;

/// <summary>
/// Moves a flock of boids, the sprites under it. They are drawn in the base colour, lit by the
/// light of the actor they are linked to.
/// </summary>
public class FlockAnimator : MonoBehaviour
{
    private Color m_baseColor = Color.white;

    public void SetBaseColor(Color color)
    {
        m_baseColor = color;
        LinkBoidsToActorLighting(null);
    }

    /// <summary>
    /// The boids take the actor's light, when it has one, over the base colour; null unlinks
    /// them, back to the base colour.
    /// </summary>
    public void LinkBoidsToActorLighting(Actor actor)
    {
        TileLight light = (actor != null) ? actor.TileLight : null;
        Color color = (light != null) ? m_baseColor * light.Color : m_baseColor;
        foreach (PackedSpriteEx boid in GetComponentsInChildren<PackedSpriteEx>(true))
        {
            boid.ColorableSetColor(color);
        }
    }
}
