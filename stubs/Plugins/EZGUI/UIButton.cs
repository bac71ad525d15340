// Stand-in for the sprite-UI kit's UIButton: a button that keeps its label, enabled flag, input delegates and the method it invokes by name; nothing is drawn.
using UnityEngine;

public class UIButton : SpriteRoot, IUIObject
{
    /// <summary>The script whose method named methodToInvoke a click calls.</summary>
    public MonoBehaviour scriptWithMethodToInvoke;

    public string methodToInvoke = string.Empty;

    public AudioSource soundOnClick;

    private string m_text = string.Empty;
    private bool m_controlIsEnabled = true;
    private EZInputDelegate m_inputDelegate;

    public string Text
    {
        get { return m_text; }
        set { m_text = value ?? string.Empty; }
    }

    /// <summary>A disabled control ignores input: no delegate is called and no method is invoked.</summary>
    public bool controlIsEnabled
    {
        get { return m_controlIsEnabled; }
        set { m_controlIsEnabled = value; }
    }

    public void AddInputDelegate(EZInputDelegate del)
    {
        m_inputDelegate += del;
    }
}
