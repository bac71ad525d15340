using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Authored lines of one conversation, shown one at a time.
/// </summary>
public class DialogPrototype : MonoBehaviour
{
    /// <summary>
    /// How a dialog is shown: in the dialog panel, or as speech bubbles over the speakers.
    /// </summary>
    public enum Style
    {
        Panel,
        Bubble,
    }

    public List<LocalizedText> Lines = new List<LocalizedText>();

    public LocalizedText GetLine(int index)
    {
        return Lines[index];
    }
}
