/// <summary>
/// What to create an actor from: the prefab and the options it is made with.
/// </summary>
public class ActorSpec
{
    public ActorSpec(Actor prefab)
    {
        Prefab = prefab;
    }

    public Actor Prefab { get; private set; }

    /// <summary>
    /// The random the new actor draws from; null for the map's own.
    /// </summary>
    public System.Random Rand { get; set; }

    /// <summary>
    /// The new actor's base rank; 0 or less keeps the prefab's.
    /// </summary>
    public int Rank { get; set; }

    /// <summary>
    /// How many times over the new actor was spawned from another; 0 for an original.
    /// </summary>
    public int Generation { get; set; }
}
