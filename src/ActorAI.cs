using UnityEngine;

/// <summary>
/// What an actor's turns and its AI need of it: the result of a new turn, a lifetime counted in
/// turns, a place for a follower next to its owner, and the colour a spec tints it with.
/// </summary>
public partial class Actor
{
    /// <summary>
    /// Invalid when the actor is gone, or dead, by the end of its new-turn step.
    /// </summary>
    public enum NewTurnResult
    {
        Ok,
        Invalid,
    }

    /// <summary>
    /// How many rings of cells around its owner a follower's place is searched in.
    /// </summary>
    private const int kFollowerCoordRadius = 2;

    private int m_turnLifetime;

    /// <summary>
    /// The actor is destroyed as the turnsth turn from now begins; 0 or less lets it live on.
    /// </summary>
    public void SetTurnLifetime(int turns)
    {
        m_turnLifetime = turns;
    }

    /// <summary>
    /// Counts down the actor's lifetime, destroying it when it runs out, then lets its AI take its
    /// new-turn step.
    /// </summary>
    private NewTurnResult onNewTurnLifetimeAndAI(int turnNumber)
    {
        if (m_turnLifetime > 0 && --m_turnLifetime == 0)
        {
            Destroy();
            return NewTurnResult.Invalid;
        }
        return (m_ai != null) ? m_ai.OnNewTurn(turnNumber) : NewTurnResult.Ok;
    }

    /// <summary>
    /// Tints the new actor's sprites and lights with the spec's override colour, as the spec asks.
    /// </summary>
    private void applyColorOverride(ActorSpec spec)
    {
        if (spec.ColorOverride == default(Color))
        {
            return;
        }
        if (spec.ColorOverrideSprites)
        {
            foreach (SpriteRoot sprite in GetComponentsInChildren<SpriteRoot>(true))
            {
                sprite.SetColor(spec.ColorOverride);
            }
        }
        if (spec.ColorOverrideLights)
        {
            foreach (TileLight light in GetComponentsInChildren<TileLight>(true))
            {
                light.Color = spec.ColorOverride;
            }
        }
    }

    /// <summary>
    /// An open floor cell its ultimate owner can see, in the nearest ring of cells around the owner
    /// that has one, taken row by row; Invalid when the actor has no owner on its map or no cell
    /// fits.
    /// </summary>
    public MapCoord FindFollowerCoordAroundOwner()
    {
        Actor owner = GetUltimateOwner();
        Map map = Map;
        if (owner == null || map == null || !owner.IsInWorld() || owner.Map != map)
        {
            return MapCoord.Invalid;
        }
        for (int radius = 1; radius <= kFollowerCoordRadius; radius++)
        {
            for (int dy = -radius; dy <= radius; dy++)
            {
                for (int dx = -radius; dx <= radius; dx++)
                {
                    Cell cell = map.GetCell(owner.Coord.X + dx, owner.Coord.Y + dy);
                    if (Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy)) == radius && cell != null && cell.IsOpen() && owner.ClearLineOfSightTo(cell.Coord))
                    {
                        return cell.Coord;
                    }
                }
            }
        }
        return MapCoord.Invalid;
    }
}
