/// <summary>
/// The cinematics the town plays, one at a time, through TownManager's queue.
/// </summary>
public class TownCinematic
{
    public enum Id
    {
        TownIntro,
    }

    /// <summary>
    /// The zero value is not Running, so a queued cinematic that has not begun is not taken as
    /// running.
    /// </summary>
    public enum State
    {
        None,
        Running,
    }
}
