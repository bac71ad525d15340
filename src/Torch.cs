/// <summary>
/// A light standing on the map.
/// </summary>
public class Torch : Actor
{
}
