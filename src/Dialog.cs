/// <summary>
/// One conversation on screen: the lines of its prototype, one at a time, between the player and
/// an NPC.
/// </summary>
public class Dialog
{
    /// <summary>
    /// What a dialog is started with.
    /// </summary>
    public struct Settings
    {
        public DialogPrototype Prototype;
        public Player Player;
        public Actor NpcA;
        public DialogManager.DismissDialogCallback DismissCallback;
        public object DismissParam;
        public DialogPrototype.Style Style;

        /// <summary>
        /// Dead speakers are brought back to life as the dialog starts; true from the constructor.
        /// </summary>
        public bool ResurrectParticipants;

        /// <summary>
        /// Speakers left dead may take part; without it the dialog doesn't start.
        /// </summary>
        public bool AllowDeadSpeakers;

        public Settings(DialogPrototype prototype)
            : this()
        {
            Prototype = prototype;
            ResurrectParticipants = true;
        }

        /// <summary>
        /// Shows the dialog, after the ones already showing; returns it, or null when it can't
        /// start.
        /// </summary>
        public Dialog Start()
        {
            return DialogManager.Instance.StartDialog(this);
        }
    }

    public Dialog(Settings settings)
    {
        DialogSettings = settings;
    }

    public Settings DialogSettings { get; private set; }

    /// <summary>
    /// The line showing; -1 before the first.
    /// </summary>
    public int CurrentLine { get; internal set; } = -1;
}
