/*
 * Bug and feedback report form. Show opens it only when the crash reporter has a HockeyApp client;
 * it fills the description with a prompt and the saved contact details, and pushes the form onto
 * the input listener stack. OnSubmit and OnCancel both save the contact fields. OnSubmit then
 * checks the description, closes the form, saves a running game and passes the text to
 * CrashReporter.CreateReport before showing the result. ShowFeedbackReminder shows a random
 * reminder whose Yes button reopens the form, using the callback cached in OnSystemCreated.
 */
using System;
using AssemblyCSharp;
using UnityEngine;

public class BugUI : MonoBehaviour, IInputListener, IPrefabSystem
{
    public UIButtonEx InputBlocker;
    public UITextFieldEx EditDescription;
    public UIButtonEx ButtonSubmit;
    public UITextFieldEx EditName;
    public UITextFieldEx EditEmail;
    public LocalizedText ReportCreationOk;
    public LocalizedText ReportCreationError;
    public LocalizedText CloseConfirmationText;
    public LocalizedText EnterText;
    public LocalizedText ButtonTextSendFeedback;
    public AutoLocalizedTextSet FeedbackReminders;

    /// <summary>
    /// Cached delegate for the reminder's Yes button; it is set only once OnSystemCreated has run.
    /// </summary>
    private MessageBox.MessageBoxCallback m_onConfirmOpenBugUI;

    /// <summary>
    /// Report type for the open form; Show(false) resets it to Bug.
    /// </summary>
    private CrashReporter.ReportType m_reportType;

    public bool IsAvailable { get { return CrashReporter.Instance.HockeyApp != null; } }

    public static BugUI Instance { get { return Director.Instance.BugUI; } }

    public virtual void OnSystemCreated()
    {
        m_onConfirmOpenBugUI = onConfirmOpenBugUI;

        // Ensure it's always behind the main menu so it doesn't cover any menu elements
        transform.localPosition = new Vector3(0f, 0f, -10f);
    }

    public void Show(bool show, CrashReporter.ReportType reportType = CrashReporter.ReportType.Bug)
    {
        // Showing an already active form, or hiding an inactive one, does nothing, so the listener
        // is not pushed or popped a second time.
        if (gameObject.activeInHierarchy == show)
        {
            return;
        }

        if (show)
        {
            // Without a HockeyApp client the form stays hidden and the requested report type is
            // not stored.
            if (IsAvailable)
            {
                m_reportType = reportType;

                gameObject.SetActive(show);
                EditDescription.Text = EnterText.Translate();
                EditName.Text = AppSettings.Instance.FeedbackName;
                EditEmail.Text = AppSettings.Instance.FeedbackEmail;

                InputManager.Instance.PushListener(this);
            }
        }
        else
        {
            InputManager.Instance.PopListener(this);
            gameObject.SetActive(false);
            m_reportType = CrashReporter.ReportType.Bug;
        }
    }

    private void saveContactSettings()
    {
        // Contact fields are cut to 128 characters before saving; a 150-character name keeps its
        // first 128.
        if(EditName.Text.Length > 128)
        {
            EditName.Text = EditName.Text.Substring(0, 128);
        }

        if(EditEmail.Text.Length > 128)
        {
            EditEmail.Text = EditEmail.Text.Substring(0, 128);
        }
        AppSettings.Instance.SetFeedbackContact(EditName.Text, EditEmail.Text);
    }

    public void OnSubmit()
    {
        saveContactSettings();

        // A missing description, one still equal to the prompt, or one under 10 characters leaves
        // the form open; the contact fields were already saved above.
        if (string.IsNullOrEmpty(EditDescription.Text)
            || EditDescription.Text == EnterText.Translate()
            || EditDescription.Text.Length<10)
        {
            return;
        }

        // For example, description "Crash on start" with name "N" and email "E" gives "Crash on
        // start\nReported by N (E)".
        var description = string.Format("{0}\nReported by {1} ({2})", EditDescription.Text, EditName.Text, EditEmail.Text);
        // The copy is needed because Show(false) below resets m_reportType to Bug.
        CrashReporter.ReportType reportType = m_reportType; // Copy before submission

        Show(false);

        if(Game.IsPlaying)
        {
            Game.Instance.Save(); // The player might decide to restore the app state from the error dialog prior to unity being able to write the logs asynchronously
        }
        bool created = CrashReporter.Instance.CreateReport(reportType, description);

        // The result box shows the ok or error text depending on whether the reporter accepted the
        // report.
        MessageBox.Show(new MessageBox.Settings()
        {
            Text = created ? ReportCreationOk.Translate() : ReportCreationError.Translate(),
            Style = MessageBox.Style.Yes
        });
    }

    public void OnCancel()
    {
        saveContactSettings();
        Show(false);
    }

    public InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
    {
        switch (inputEvent.Action)
        {
            case InputEvent.EventAction.Command:
                Command.Id commandId = inputEvent.Data[0].CommandId;
                switch (commandId)
                {
                    case Command.Id.Close:
                        OnCancel();
                        break;

                    default:

                        break;
                }
                break;
        }

        // Every event is reported as consumed, so listeners below the form get no input while it
        // is open; only the Close command acts, by cancelling.
        return InputEvent.EventResult.Consumed;
    }

    public static void ShowFeedbackReminder()
    {
        var instance = Instance;
        // Nothing is shown when there is no BugUI, no HockeyApp client or no reminder texts; the
        // random pick uses the game's random source.
        if (instance != null && instance.IsAvailable && instance.FeedbackReminders.Count > 0)
        {
            LocalizedText message = instance.FeedbackReminders.Random(Game.Instance.Random);

            if (message != null)
            {
                MessageBox.Show(new MessageBox.Settings()
                {
                    Text = message.Translate(),
                    Style = MessageBox.Style.YesNo,
                    SizeText = 0.75f,
                    MaxTextWidthOverride = 15f,
                    YesCallback = instance.m_onConfirmOpenBugUI,
                    YesText = instance.ButtonTextSendFeedback,
                    NoText = LocalizationManager.Instance.Close
                });
            }
        }
    }

    private void onConfirmOpenBugUI(object callbackData)
    {
        Instance.Show(true);
    }
}
