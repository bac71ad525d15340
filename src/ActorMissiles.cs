using UnityEngine;

public partial class Actor
{
    /// <summary>
    /// The space the actor is drawn in: a tile-sized box around its centre of gravity.
    /// </summary>
    public Bounds WorldBounds()
    {
        return new Bounds(CenterOfGravityWorld(), Vector3.one);
    }
}
