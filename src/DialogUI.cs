using UnityEngine;

/// <summary>
/// The town's dialog panel: shown while a dialog plays, hidden when none is left.
/// </summary>
public class DialogUI : MonoBehaviour
{
    /// <summary>
    /// Null outside the town.
    /// </summary>
    public static DialogUI Instance
    {
        get { return (TownUI.Instance != null) ? TownUI.Instance.DialogUI : null; }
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
