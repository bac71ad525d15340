/// <summary>
/// Where Game.GotoMap puts the player: a level's map, at its entrance or where the player last stood.
/// </summary>
public class StartLocation
{
    public MapBase.MapId MapId { get; private set; }

    /// <summary>
    /// Arrive where the player last stood on that map rather than at its entrance.
    /// </summary>
    public bool ArriveAtLastPlayerCoord { get; set; }

    public static StartLocation Create(MapBase.MapId mapId)
    {
        StartLocation startLocation = new StartLocation();
        startLocation.MapId = mapId;
        return startLocation;
    }
}
