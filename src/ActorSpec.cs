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

    public int Rank { get; set; }
}
