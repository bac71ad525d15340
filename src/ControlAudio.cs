/// <summary>
/// The sounds a control makes as it is switched on and off.
/// </summary>
[System.Serializable]
public class ControlAudio
{
    public Sound SoundActiveOn;
    public Sound SoundActiveOff;
}
