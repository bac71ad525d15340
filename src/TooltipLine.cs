using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// One line of a Tooltip: optional comparison and property icons, a text label, then icons and
/// new-enchantment tags appended after the text. The line's origin is its left edge, with the line
/// centred on it vertically, and everything lies to the right of it, so a width read from
/// GetLocalBounds is also the x of the line's right end. Icons are taken to be centred on their
/// own origin and as wide and high as their Icon sprite.
/// </summary>
public class TooltipLine : MonoBehaviour, IFadable
{
    private TooltipManager m_manager;
    private SpriteTextEx m_text;
    private int m_indent;
    private Tooltip.Alignment? m_lineAlignment;
    private PropertyIcon m_comparisonIcon;
    private PropertyIcon m_prefixIcon;
    private List<PropertyIcon> m_propertyIcons = new List<PropertyIcon>();
    private List<PropertyIcon> m_tagIcons = new List<PropertyIcon>();
    private float m_alpha = 1f;

    /// <summary>
    /// The label holding the line's text and colour.
    /// </summary>
    public SpriteTextEx Text
    {
        get { return m_text; }
    }

    /// <summary>
    /// The icon telling how the line's value compares with the one it is compared against; null
    /// when there is none.
    /// </summary>
    public PropertyIcon ComparisonIcon
    {
        get { return m_comparisonIcon; }
    }

    public int Indent
    {
        get { return m_indent; }
    }

    /// <summary>
    /// Null until SetLineAlignment; the tooltip's Size alignment applies then.
    /// </summary>
    public Tooltip.Alignment? LineAlignment
    {
        get { return m_lineAlignment; }
    }

    /// <summary>
    /// Called once by Tooltip.AddTextLine: builds the text label, anchored middle left at the
    /// line's origin.
    /// </summary>
    public void Initialize(TooltipManager manager, string text, Color color, int indent, float textSize, SpriteTextEx.TextAlignment textAlignment)
    {
        m_manager = manager;
        m_indent = indent;

        GameObject textObject = new GameObject("Text");
        textObject.layer = gameObject.layer;
        textObject.transform.SetParent(transform, false);
        m_text = textObject.AddComponent<SpriteTextEx>();
        m_text.SetTextAnchor(SpriteTextEx.TextAnchor.MiddleLeft);
        m_text.SetTextAlignment(textAlignment);
        m_text.SetCharacterSize(textSize);
        m_text.SetColor(color);
        m_text.Text = text;
    }

    /// <summary>
    /// Puts icons before the text, once per line: the comparison icon, then the prefix icon and
    /// IconSpacing. With clearWidth a slot CompareIconSlotWidth wide is kept for the comparison
    /// icon even when there is none, so lines with and without one line up. A null comparison
    /// adds no icon.
    /// </summary>
    public void AddIconPrefix(PropertyIcon prefix, PropertyIcon comparison, bool clearWidth)
    {
        float x = 0f;
        if (clearWidth || comparison != null)
        {
            float slotWidth = m_manager.CompareIconSlotWidth;
            if (comparison != null)
            {
                m_comparisonIcon = addIcon(comparison, x);
                slotWidth = Mathf.Max(slotWidth, iconWidth(m_comparisonIcon));
                m_comparisonIcon.transform.localPosition = new Vector3(x + slotWidth * 0.5f, 0f, 0f);
            }
            x += slotWidth;
        }

        m_prefixIcon = addIcon(prefix, x);
        if (m_prefixIcon != null)
        {
            x += iconWidth(m_prefixIcon) + m_manager.IconSpacing;
        }

        m_text.transform.localPosition = new Vector3(x, 0f, 0f);
    }

    public void AppendText(string text)
    {
        m_text.Text = m_text.Text + text;
    }

    /// <summary>
    /// Adds an icon whose left edge is at xOffset in the line's space. A null prefab adds nothing.
    /// </summary>
    public void AddPropertyIcon(PropertyIcon prefab, float xOffset)
    {
        PropertyIcon icon = addIcon(prefab, xOffset);
        if (icon != null)
        {
            m_propertyIcons.Add(icon);
        }
    }

    /// <summary>
    /// Marks the line as showing a new enchantment: the manager's NewEnchantmentTagPrefab is put
    /// IconSpacing after the line's right end (nothing is shown when it is null). PropertyTooltip
    /// passes no argument, DefenseTooltip 1 and AttackTooltip BaseItem.NewAttackProperty; the tag
    /// looks the same whatever it is.
    /// </summary>
    public void AppendNewEnchantmentTag(int tag = 0)
    {
        PropertyIcon icon = addIcon(m_manager.NewEnchantmentTagPrefab, GetLocalBounds().max.x + m_manager.IconSpacing);
        if (icon != null)
        {
            m_tagIcons.Add(icon);
        }
    }

    /// <summary>
    /// The box around the text and every icon, in the line's own space. It always starts at the
    /// origin, so its width is the x of the line's right end.
    /// </summary>
    public Bounds GetLocalBounds()
    {
        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
        if (!string.IsNullOrEmpty(m_text.Text))
        {
            Bounds textBounds = m_text.DrawableLocalBounds();
            textBounds.center += m_text.transform.localPosition;
            bounds.Encapsulate(textBounds);
        }
        encapsulateIcon(ref bounds, m_comparisonIcon);
        encapsulateIcon(ref bounds, m_prefixIcon);
        for (int i = 0; i < m_propertyIcons.Count; i++)
        {
            encapsulateIcon(ref bounds, m_propertyIcons[i]);
        }
        for (int i = 0; i < m_tagIcons.Count; i++)
        {
            encapsulateIcon(ref bounds, m_tagIcons[i]);
        }
        return bounds;
    }

    public void SetLineAlignment(Tooltip.Alignment alignment)
    {
        m_lineAlignment = alignment;
    }

    /// <summary>
    /// Sets the alpha of the text and of every icon.
    /// </summary>
    public void FadableSetAlpha(float alpha)
    {
        m_alpha = alpha;
        m_text.FadableSetAlpha(alpha);
        setIconAlpha(m_comparisonIcon, alpha);
        setIconAlpha(m_prefixIcon, alpha);
        for (int i = 0; i < m_propertyIcons.Count; i++)
        {
            setIconAlpha(m_propertyIcons[i], alpha);
        }
        for (int i = 0; i < m_tagIcons.Count; i++)
        {
            setIconAlpha(m_tagIcons[i], alpha);
        }
    }

    public float FadableGetAlpha()
    {
        return m_alpha;
    }

    /// <summary>
    /// An instance of prefab under the line with its left edge at x, or null for a null prefab.
    /// </summary>
    private PropertyIcon addIcon(PropertyIcon prefab, float x)
    {
        if (prefab == null)
        {
            return null;
        }

        PropertyIcon icon = Instantiate(prefab, transform);
        icon.gameObject.layer = gameObject.layer;
        icon.transform.localPosition = new Vector3(x + iconWidth(icon) * 0.5f, 0f, 0f);
        if (m_alpha != 1f)
        {
            setIconAlpha(icon, m_alpha);
        }
        return icon;
    }

    private static float iconWidth(PropertyIcon icon)
    {
        return icon.Icon != null ? icon.Icon.width : 0f;
    }

    private static void encapsulateIcon(ref Bounds bounds, PropertyIcon icon)
    {
        if (icon != null && icon.Icon != null)
        {
            bounds.Encapsulate(new Bounds(icon.transform.localPosition, new Vector3(icon.Icon.width, icon.Icon.height, 0f)));
        }
    }

    private static void setIconAlpha(PropertyIcon icon, float alpha)
    {
        if (icon != null && icon.Icon != null)
        {
            icon.FadableSetAlpha(alpha);
        }
    }
}
