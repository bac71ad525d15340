using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Shows dialogs one after another, in the town's dialog panel when there is one. A line stays up,
/// the panel's next icon showing, until any input; after the last line the dialog is read, it is
/// dismissed and its callback told, and a dialog may be chained after it. The conversation starts
/// with the player's and the NPC's modifiers hearing of it.
/// </summary>
public class DialogManager : MonoBehaviour
{
    public delegate void DismissDialogCallback(object userParam);

    /// <summary>
    /// The dialog to follow a finished one; Dialog.Settings.Invalid for none. With
    /// chainAllowedDialogOnly only a dialog that may follow another straight away.
    /// </summary>
    public delegate Dialog.Settings ChainedDialogCallback(object param, bool chainAllowedDialogOnly);

    private List<Dialog> m_dialogs = new List<Dialog>();

    public static DialogManager Instance
    {
        get
        {
            Game game = Game.Instance;
            return (game != null) ? game.DialogManager : null;
        }
    }

    /// <summary>
    /// Queues the dialog and returns it. Dead speakers are resurrected, or must be allowed, as the
    /// settings say; a dialog with a dead speaker it may not have doesn't start and null is
    /// returned.
    /// </summary>
    public Dialog StartDialog(Dialog.Settings settings)
    {
        foreach (Actor actor in new Actor[] { settings.Player, settings.NpcA })
        {
            if (actor == null || actor.IsAlive())
            {
                continue;
            }
            if (settings.ResurrectParticipants)
            {
                actor.Resurrect(true);
            }
            else if (!settings.AllowDeadSpeakers)
            {
                Debug.LogError("Dialog " + settings.Prototype + " can't start with dead speaker " + actor);
                return null;
            }
        }
        Dialog dialog = new Dialog(settings);
        m_dialogs.Add(dialog);
        if (m_dialogs.Count == 1)
        {
            beginDialog();
        }
        return dialog;
    }

    private void beginDialog()
    {
        Dialog dialog = m_dialogs[0];
        Dialog.Settings settings = dialog.DialogSettings;
        DialogUI dialogUI = DialogUI.Instance;
        if (dialogUI != null)
        {
            dialogUI.Show(dialog);
        }
        foreach (Actor actor in new Actor[] { settings.Player, settings.NpcA })
        {
            ModifierCollection modifiers = (actor != null) ? actor.GetModifiers() : null;
            if (modifiers != null)
            {
                modifiers.OnConversation(dialog);
            }
        }
        showNextLine(dialog);
    }

    private void showNextLine(Dialog dialog)
    {
        DialogPrototype prototype = dialog.DialogSettings.Prototype;
        dialog.CurrentLine++;
        if (prototype == null || dialog.CurrentLine >= prototype.Lines.Count)
        {
            dismiss(dialog);
            return;
        }
        Actor speaker = dialog.DialogSettings.NpcA;
        LocalizedText line = prototype.GetLine(dialog.CurrentLine);
        Debug.Log("Dialog: " + ((speaker != null) ? speaker.TranslateDisplayName() + ": " : "") + line.Translate());
        InputManager.Instance.WaitForAnyInput(onInput, dialog, InputManager.WaitTrigger.Release);
        showNextIcon(true);
    }

    private void onInput(InputEvent inputEvent, object param)
    {
        showNextIcon(false);
        showNextLine((Dialog)param);
    }

    private static void showNextIcon(bool show)
    {
        if (DialogUI.Instance != null)
        {
            DialogUI.Instance.ShowNextIcon(show);
        }
    }

    /// <summary>
    /// A dialog chained after this one comes after those already waiting; when none is chained,
    /// the player interacts with the settings' building.
    /// </summary>
    private void dismiss(Dialog dialog)
    {
        Dialog.Settings settings = dialog.DialogSettings;
        m_dialogs.Remove(dialog);
        if (settings.Player != null && settings.Prototype != null)
        {
            settings.Player.MarkDialogRead(settings.Prototype);
        }
        if (settings.NpcA != null)
        {
            settings.NpcA.UpdateInteractIndicator();
        }
        if (settings.DismissCallback != null)
        {
            settings.DismissCallback(settings.DismissParam);
        }
        if (m_dialogs.Count > 0)
        {
            beginDialog();
        }
        else if (DialogUI.Instance != null)
        {
            DialogUI.Instance.Show(null);
        }

        Dialog.Settings chained = (settings.GetChainedDialogCallback != null) ? settings.GetChainedDialogCallback(settings.GetChainedDialogParam, true) : Dialog.Settings.Invalid;
        if (chained.IsValid)
        {
            StartDialog(chained);
        }
        else if (settings.AutoInteractBuildableWhenComplete != null && TownManager.Instance != null)
        {
            TownManager.Instance.OpenRingMenu(settings.Player, settings.AutoInteractBuildableWhenComplete.Actor);
        }
    }
}
