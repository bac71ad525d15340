/// <summary>
/// One queued tutorial tip.
/// </summary>
public class TutorialTask
{
    [System.Flags]
    public enum Flag
    {
        None = 0,
        /// <summary>
        /// The tip stays current until the game completes it, not when the player dismisses it.
        /// </summary>
        ManualComplete = 1 << 0,
    }

    public Tutorial.Id Id;
    public TutorialMessage.MessageSettings Settings;
    public Flag Flags;
}
