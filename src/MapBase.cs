using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The map being played: the place the level's actors and cells live in.
/// </summary>
public partial class MapBase : MonoBehaviour
{
    /// <summary>
    /// Identifies a level's map for the whole game. Invalid (0) stands for none.
    /// </summary>
    public enum MapId : ulong
    {
        Invalid = 0,
    }

    [System.Flags]
    public enum CreateActorFlags
    {
        None = 0,
        ObstructionTrigger = 1 << 0,
    }

    /// <summary>
    /// The current map, or null when none is in play.
    /// </summary>
    public static MapBase Instance { get; protected set; }

    public Level Level { get; protected set; }

    public LevelSpec LevelSpec { get; protected set; }

    public bool IsTown { get { return Level != null && Level.Prototype.IsTown; } }

    public MapId Id { get { return (Level != null) ? Level.MapId : MapId.Invalid; } }

    /// <summary>
    /// The map's own values, such as the flags of the awards given on it.
    /// </summary>
    public PropertyCollection Properties { get; private set; } = new PropertyCollection(null);

    /// <summary>
    /// The actors that belong to the map, on a cell or not.
    /// </summary>
    public List<Actor> Actors { get; private set; } = new List<Actor>();

    /// <summary>
    /// Instances the spec's prefab under the map, on no cell, and makes it ready. Returns null,
    /// with an error, when the spec has no prefab.
    /// </summary>
    public Actor CreateActor(ActorSpec spec)
    {
        Actor actor = Actor.Create(spec, this);
        if (actor != null)
        {
            actor.OnReady(false);
        }
        return actor;
    }

    /// <summary>
    /// Saves or loads the map's own contents; the player is null on load.
    /// </summary>
    public virtual bool Transfer(Player player, LevelSpec levelSpec, Archive archive)
    {
        return true;
    }
}
