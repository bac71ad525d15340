using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds live actors by id.
/// </summary>
public class ActorManager : MonoBehaviour
{
    private Dictionary<Actor.IID, Actor> m_actorsById = new Dictionary<Actor.IID, Actor>();

    /// <summary>
    /// Null when no game or no actor manager exists.
    /// </summary>
    public static ActorManager Instance
    {
        get
        {
            Game game = Game.Instance;
            return (game != null) ? game.ActorManager : null;
        }
    }

    /// <summary>
    /// Null for an id whose actor is gone.
    /// </summary>
    public Actor GetActor(Actor.IID id)
    {
        Actor actor;
        if (m_actorsById.TryGetValue(id, out actor) && actor != null)
        {
            return actor;
        }
        return null;
    }
}
