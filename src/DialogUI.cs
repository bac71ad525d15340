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
    /// Shows the dialog; null hides the panel.
    /// </summary>
    public void Show(Dialog dialog)
    {
        Dialog = dialog;
        gameObject.SetActive(dialog != null);
    }
}
