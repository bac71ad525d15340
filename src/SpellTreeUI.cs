using UnityEngine;

/// <summary>
/// The spell tree, where spell points are spent. It keeps the dual window settings it was opened
/// with and opens the dual window with them again when it closes.
/// </summary>
public class SpellTreeUI : MonoBehaviour
{
    private DualWindowUI.Settings m_settingsOnClose;

    /// <summary>
    /// Null when the map's UI has no spell tree.
    /// </summary>
    public static SpellTreeUI Instance
    {
        get { return (GameLogicUI.Instance != null) ? GameLogicUI.Instance.SpellTreeUI : null; }
    }

    public void SpellTreeOpen(DualWindowUI.Settings settingsOnClose)
    {
        m_settingsOnClose = settingsOnClose;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Closes the tree; false when it was not open.
    /// </summary>
    public bool SpellTreeClose()
    {
        if (!gameObject.activeSelf)
        {
            return false;
        }
        gameObject.SetActive(false);
        DualWindowUI.Settings settings = CancelDualWindowUIOnClose();
        if (settings.Pages != null)
        {
            DualWindowUI.Instance.Open(settings);
        }
        return true;
    }

    /// <summary>
    /// Takes back the settings to reopen the dual window with, so closing reopens nothing.
    /// </summary>
    public DualWindowUI.Settings CancelDualWindowUIOnClose()
    {
        DualWindowUI.Settings settings = m_settingsOnClose;
        m_settingsOnClose = new DualWindowUI.Settings();
        return settings;
    }
}
