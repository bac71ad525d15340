// Stand-in for the sprite-UI kit's UITextField: an editable text field that keeps its text and, while it has the kit's focus, takes what is typed; nothing is drawn.
using UnityEngine;

public class UITextField : SpriteRoot, IUIObject
{
    private string m_text = string.Empty;

    /// <summary>Null is kept as the empty string.</summary>
    public string Text
    {
        get { return m_text; }
        set { m_text = value ?? string.Empty; }
    }

    /// <summary>
    /// While the field has the kit's focus, the characters typed this frame go on its end; a
    /// backspace takes the last one off.
    /// </summary>
    void Update()
    {
        if (!ReferenceEquals(EZUIManager.Instance.FocusObject, this))
        {
            return;
        }
        foreach (char typed in Input.inputString)
        {
            Text = (typed != '\b') ? Text + typed : Text.Substring(0, Mathf.Max(0, Text.Length - 1));
        }
    }
}
