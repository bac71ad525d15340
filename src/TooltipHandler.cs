using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives its object a tooltip. ShowTooltip makes a window, lets loadTooltip fill it, lays it out
/// with Alignment, puts its top left corner at the object's position plus Offset and fades it in;
/// HideTooltip destroys it. Whatever finds the pointer over the object calls the two; a button on
/// the object does: held HoldSeconds, it shows the tooltip until the pointer lets go.
/// </summary>
public class TooltipHandler : MonoBehaviour
{
    public Tooltip.Alignment Alignment = Tooltip.Alignment.Left;
    public Vector3 Offset;
    public float HoldSeconds = 0.5f;

    private Tooltip m_tooltip;
    private float m_pressTime;

    void Start()
    {
        UIButton button = GetComponent<UIButton>();
        if (button != null)
        {
            button.AddInputDelegate(onButtonInput);
        }
    }

    private void onButtonInput(ref POINTER_INFO pointerInfo)
    {
        switch (pointerInfo.evt)
        {
            case POINTER_INFO.INPUT_EVENT.PRESS:
                m_pressTime = Time.time;
                break;
            case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
                if (Time.time - m_pressTime >= HoldSeconds)
                {
                    ShowTooltip();
                }
                break;
            default:
                // A hold that showed the tooltip lets go without the button's tap.
                if (m_tooltip != null && pointerInfo.evt == POINTER_INFO.INPUT_EVENT.TAP)
                {
                    pointerInfo.evt = POINTER_INFO.INPUT_EVENT.RELEASE;
                }
                HideTooltip();
                break;
        }
    }

    /// <summary>
    /// Does nothing while a tooltip is on show. A tooltip that loadTooltip leaves empty is
    /// destroyed, not shown; a shown one is logged line by line, each after its comparison icon's
    /// name (its prefab's, without the clone's mark).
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
        List<string> lines = new List<string>();
        for (int i = 0; i < tooltip.NumLines; i++)
        {
            TooltipLine line = tooltip.GetLine(i);
            lines.Add((line.ComparisonIcon != null) ? line.ComparisonIcon.name.Replace("(Clone)", "") + " " + line.Text.PlainText : line.Text.PlainText);
        }
        Debug.Log("Tooltip: " + string.Join(" | ", lines));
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
