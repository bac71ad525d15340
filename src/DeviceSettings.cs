/// <summary>
/// The switches kept for this device with the app's settings; the debug ones are off unless a
/// developer turns them on.
/// </summary>
public class DeviceSettings
{
    public static DeviceSettings Instance
    {
        get { return AppSettings.Instance.DeviceSettings; }
    }

    /// <summary>
    /// Monsters don't walk towards targets out of reach.
    /// </summary>
    public bool DebugAINoMove;

    /// <summary>
    /// Every price can be paid.
    /// </summary>
    public bool DebugGodMode;
}
