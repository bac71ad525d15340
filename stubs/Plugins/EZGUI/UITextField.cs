// Stand-in for the sprite-UI kit's UITextField: an editable text field that keeps its text; nothing is drawn.
public class UITextField : SpriteRoot, IUIObject
{
    private string m_text = string.Empty;

    /// <summary>Null is kept as the empty string.</summary>
    public string Text
    {
        get { return m_text; }
        set { m_text = value ?? string.Empty; }
    }
}
