using AssemblyCSharp;

/// <summary>
/// Rules about the animations themselves.
/// </summary>
public class AnimationManager
{
    /// <summary>
    /// Playing an animation again starts it over, except a loop (an id ending in "_Loop"), which
    /// just keeps running.
    /// </summary>
    public static bool AnimRestartsOnPlay(Anim.Id animId)
    {
        return !animId.ToString().EndsWith("_Loop");
    }
}
