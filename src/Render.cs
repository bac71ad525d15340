/// <summary>
/// The layers the game draws on, each seen by its own camera.
/// </summary>
public static class Render
{
    public enum Layer
    {
        Default = 0,
    }
}
