// Stand-in for the sprite-UI kit's UIButton: a button that keeps its label, enabled flag and input delegates, takes pointer events from the kit's input path and invokes its method by name when tapped; nothing is drawn.
using System.Reflection;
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

    /// <summary>
    /// A pointer event from the kit: the input delegates get it, then a TAP invokes methodToInvoke
    /// on scriptWithMethodToInvoke (public or not, no arguments).
    /// </summary>
    public virtual void OnInput(ref POINTER_INFO ptr)
    {
        if (!m_controlIsEnabled)
        {
            return;
        }
        if (m_inputDelegate != null)
        {
            m_inputDelegate(ref ptr);
        }
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP || scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke))
        {
            return;
        }
        MethodInfo method = scriptWithMethodToInvoke.GetType().GetMethod(methodToInvoke, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
        if (method == null)
        {
            Debug.LogError("No method " + methodToInvoke + " on " + scriptWithMethodToInvoke);
            return;
        }
        method.Invoke(scriptWithMethodToInvoke, null);
    }
}
