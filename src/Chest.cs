/// <summary>
/// A container standing on the map.
/// </summary>
public class Chest : Actor
{
}
