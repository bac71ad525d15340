using UnityEngine;

/// <summary>
/// Holds the texts that code, rather than a prefab, asks for.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    /// <summary>
    /// Clock formats with StringConstruction tokens, for times under an hour and from an hour on.
    /// </summary>
    public LocalizedText TimerFormatMS;
    public LocalizedText TimerFormatHMS;
    public LocalizedText Close;
    /// <summary>
    /// A story goal's states: all done, or ready to be done.
    /// </summary>
    public LocalizedText Complete;
    public LocalizedText Ready;

    public static LocalizationManager Instance
    {
        get { return Director.Instance.LocalizationManager; }
    }
}
