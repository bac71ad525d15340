using UnityEngine;

/// <summary>
/// The shortcut bar: from its first frame its grid shows player one's shortcut inventory.
/// </summary>
public class ShortcutUI : MonoBehaviour
{
    public ShortcutGrid GridShortcut;

    /// <summary>
    /// Null when no map's UI is up.
    /// </summary>
    public static ShortcutUI Instance
    {
        get { return (GameLogicUI.Instance != null) ? GameLogicUI.Instance.ShortcutUI : null; }
    }

    void Start()
    {
        Player player = Player.GetPlayer(Player.Index.One);
        Inventory shortcuts = (player != null) ? player.GetInventoryById(Inventory.Id.Shortcut) : null;
        if (shortcuts != null)
        {
            GridShortcut.Bind(shortcuts);
        }
    }
}
