using UnityEngine;

/// <summary>
/// The hall of fame's panel.
/// </summary>
public class HallOfFameUI : MonoBehaviour
{
    /// <summary>
    /// Called when the panel closes.
    /// </summary>
    public delegate void CloseCallback();
}
