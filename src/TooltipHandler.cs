using UnityEngine;

/// <summary>
/// Gives its object a tooltip. ShowTooltip makes a window, lets loadTooltip fill it, lays it out
/// with Alignment, puts its top left corner at the object's position plus Offset and fades it in;
/// HideTooltip destroys it. Whatever finds the pointer over the object calls the two.
/// </summary>
public class TooltipHandler : MonoBehaviour
{
    public Tooltip.Alignment Alignment = Tooltip.Alignment.Left;
    public Vector3 Offset;

    private Tooltip m_tooltip;

    /// <summary>
    /// Does nothing while a tooltip is on show. A tooltip that loadTooltip leaves empty is
    /// destroyed, not shown.
    /// </summary>
    public void ShowTooltip()
    {
        if (m_tooltip != null)
        {
            return;
        }

        Tooltip tooltip = TooltipManager.Instance.CreateTooltip(new Tooltip.Settings());
        if (tooltip == null)
        {
            return;
        }

        loadTooltip(tooltip);
        if (tooltip.NumLines == 0)
        {
            tooltip.DestroyTooltip();
            return;
        }

        tooltip.Size(Alignment);
        tooltip.transform.position = transform.position + Offset;
        tooltip.Show(true);
        m_tooltip = tooltip;
    }

    public void HideTooltip()
    {
        if (m_tooltip != null)
        {
            m_tooltip.DestroyTooltip();
            m_tooltip = null;
        }
    }

    /// <summary>
    /// Fills the new tooltip with lines. The base adds nothing.
    /// </summary>
    protected virtual void loadTooltip(Tooltip tooltip)
    {
    }
}
