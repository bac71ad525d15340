/// <summary>
/// A task the player has taken on.
/// </summary>
public class Quest
{
    /// <summary>
    /// Identifies one quest for the whole game. Invalid (0) stands for none.
    /// </summary>
    public enum IID
    {
        Invalid = 0,
    }
}
