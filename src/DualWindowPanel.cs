using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// A page of the DualWindowUI: ShowPanel shows or hides it for a subject. A shown panel is opaque
/// and a hidden one transparent; whether its objects are active is left to the panel.
/// </summary>
public class DualWindowPanel : MonoBehaviour
{
    public PackedSpriteEx BackgroundImage;

    private bool m_shown;

    /// <summary>
    /// Told each time the panel comes into view in the window, after ShowPanel.
    /// </summary>
    public virtual void OnViewing()
    {
    }

    /// <summary>
    /// Shows the panel for the subject, or hides it; param is what of the subject the page shows
    /// (the backpack's inventory). A panel with nothing of its own to fill is only shown or hidden.
    /// </summary>
    public virtual void ShowPanel(Actor subject, object param, bool show)
    {
        Show(show);
    }

    /// <summary>
    /// Sets the alpha of everything fadable in the panel, inactive parts included: 1 shown, 0
    /// hidden. A hidden panel's buttons take no input.
    /// </summary>
    public void Show(bool show)
    {
        m_shown = show;
        foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>(true))
        {
            IFadable fadable = behaviour as IFadable;
            if (fadable != null)
            {
                fadable.FadableSetAlpha(show ? 1f : 0f);
            }
            if (behaviour is UIButton)
            {
                behaviour.enabled = show;
            }
        }
    }

    public bool IsShown()
    {
        return m_shown;
    }
}
