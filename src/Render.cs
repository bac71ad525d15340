/// <summary>
/// What the game draws on: engine layers, each drawn by the camera whose culling mask holds it
/// (CameraManager.GetCameraByLayer).
/// </summary>
public static class Render
{
    /// <summary>
    /// Engine layer numbers. Default is the engine's layer zero, the one every object starts on.
    /// </summary>
    public enum Layer
    {
        Default = 0,
        UI = 5,
        Build = 8,
        Cinematic = 9,
        PaperDoll = 10,
        Portrait = 11,
    }
}
