/// <summary>
/// The side of the screen an actor's drawing looks towards.
/// </summary>
public enum Facing
{
    East,
    West,
}
