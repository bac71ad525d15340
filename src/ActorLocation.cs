using AssemblyCSharp;

/// <summary>
/// Where an actor stands: its map and its id there. A struct, so copies never share state.
/// </summary>
public struct ActorLocation
{
    public static ActorLocation Invalid = new ActorLocation();

    public MapBase.MapId MapId;
    public Actor.IID ActorId;

    public ActorLocation(MapBase.MapId mapId, Actor.IID actorId)
    {
        MapId = mapId;
        ActorId = actorId;
    }

    public bool Transfer(Archive archive)
    {
        archive.TransferMapId(ref MapId);
        archive.TransferActorId(ref ActorId);
        return true;
    }
}
