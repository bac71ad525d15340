using UnityEngine;

/// <summary>
/// The dialog panel of the town's or the dungeon's UI: shown while a dialog plays, hidden when
/// none is left.
/// </summary>
public class DialogUI : MonoBehaviour
{
    /// <summary>
    /// The dialog panel of the game mode's UI, in town or dungeon; null between maps.
    /// </summary>
    public static DialogUI Instance
    {
        get
        {
            GameModeManager manager = GameModeManager.Instance;
            return (manager != null && manager.GameModeUI != null) ? manager.GameModeUI.GetComponentInChildren<DialogUI>(true) : null;
        }
    }

    /// <summary>
    /// The dialog on show; null while hidden.
    /// </summary>
    public Dialog Dialog { get; private set; }

    /// <summary>
    /// Shown while a line waits for a tap.
    /// </summary>
    public DialogNextIcon NextIcon;

    /// <summary>
    /// Shows the dialog; null hides the panel.
    /// </summary>
    public void Show(Dialog dialog)
    {
        Dialog = dialog;
        gameObject.SetActive(dialog != null);
    }

    /// <summary>
    /// The next icon fully shown while a line waits for a tap, else hidden.
    /// </summary>
    public void ShowNextIcon(bool show)
    {
        NextIcon.FadableSetAlpha(show ? 1f : 0f);
    }
}
