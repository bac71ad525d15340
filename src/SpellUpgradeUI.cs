using UnityEngine;

/// <summary>
/// The window where a spell is upgraded; cancelling puts it away.
/// </summary>
public class SpellUpgradeUI : MonoBehaviour
{
    /// <summary>
    /// Null when the map's UI has no spell upgrade window.
    /// </summary>
    public static SpellUpgradeUI Instance
    {
        get { return (GameLogicUI.Instance != null) ? GameLogicUI.Instance.SpellUpgradeUI : null; }
    }

    public void OnCancel()
    {
        gameObject.SetActive(false);
    }
}
