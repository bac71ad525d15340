/// <summary>
/// How an actor shows on the minimap.
/// </summary>
public partial class Actor
{
    /// <summary>
    /// The marker the minimap shows for the actor while it stands on a revealed cell; none when
    /// null.
    /// </summary>
    public MinimapMarker MinimapMarkerPrefab;
}
