using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Authored lines of one conversation, shown one at a time.
/// </summary>
public class DialogPrototype : AssemblyCSharp.PropertyKeyComponent
{
    public override AssemblyCSharp.PropertyKeyComponentGroup.Enum PropertyGroupEnum
    {
        get { return AssemblyCSharp.PropertyKeyComponentGroup.Enum.DialogPrototype; }
    }

    /// <summary>
    /// How a dialog is shown: in the dialog panel, or as speech bubbles over the speakers.
    /// </summary>
    public enum Style
    {
        Panel,
        Bubble,
    }

    /// <summary>
    /// How a building looks for its dialogs.
    /// </summary>
    [System.Flags]
    public enum SearchFlag
    {
        None = 0,
        /// <summary>
        /// Only dialogs the player has not read.
        /// </summary>
        UnreadOnly = 1 << 0,
        /// <summary>
        /// Only dialogs that may follow another straight away.
        /// </summary>
        ChainAllowedOnly = 1 << 1,
    }

    public List<LocalizedText> Lines = new List<LocalizedText>();

    /// <summary>
    /// It may follow the dialog before it without another tap.
    /// </summary>
    public bool ChainAllowed;

    /// <summary>
    /// The story state that must be reached before it is offered; null for none.
    /// </summary>
    public StoryState AvailableAtStoryState;

    public LocalizedText GetLine(int index)
    {
        return Lines[index];
    }
}
