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
        /// Asked, with GetChainedDialogParam, for a dialog to follow this one once it is over.
        /// </summary>
        public DialogManager.ChainedDialogCallback GetChainedDialogCallback;
        public object GetChainedDialogParam;

        /// <summary>
        /// The building the player interacts with once the dialog is over, unless another dialog
        /// follows it.
        /// </summary>
        public Buildable AutoInteractBuildableWhenComplete;

        /// <summary>
        /// Dead speakers are brought back to life as the dialog starts; true from the constructor.
        /// </summary>
        public bool ResurrectParticipants;

        /// <summary>
        /// Speakers left dead may take part; without it the dialog doesn't start.
        /// </summary>
        public bool AllowDeadSpeakers;

        /// <summary>
        /// Settings with no dialog.
        /// </summary>
        public static readonly Settings Invalid;

        public bool IsValid { get { return Prototype != null; } }

        public Settings(DialogPrototype prototype)
            : this()
        {
            Prototype = prototype;
            ResurrectParticipants = true;
        }

        /// <summary>
        /// Shows the dialog, after the ones already showing. Returns the dialog panel of the map's
        /// UI; null when the dialog can't start or the map's UI has no dialog panel.
        /// </summary>
        public DialogUI Start()
        {
            return (DialogManager.Instance.StartDialog(this) != null) ? DialogUI.Instance : null;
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
