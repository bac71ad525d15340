using AssemblyCSharp;

/// <summary>
/// What happened on one level, for analytics.
/// </summary>
public class LevelStats
{
    public bool Completed { get; private set; }

    public LevelStats()
    {
    }

    public void OnCompleted()
    {
        Completed = true;
    }

    public bool Transfer(GameArchive archive)
    {
        bool completed = Completed;
        archive.TransferBool(ref completed);
        Completed = completed;
        return true;
    }
}
