using UnityEngine;

/// <summary>
/// Makes tooltip windows and holds what they share: the tooltip colours, the comparison and
/// new-enchantment icon prefabs and the layout sizes. A tooltip is made as a child of the manager.
/// </summary>
public class TooltipManager : MonoBehaviour
{
    /// <summary>
    /// The text colour of a tooltip, its CurrentColor.
    /// </summary>
    public Color ColorText = Color.white;
    public Color ColorBackground = Color.black;
    public Color ColorEnhancedValue = Color.green;
    public Color ColorTimeValue = Color.yellow;
    public Color ColorDamageValue = Color.red;
    public Color ColorCountValue = Color.cyan;

    public PropertyIcon PropIconCompareHigherPrefab;
    public PropertyIcon PropIconCompareEqualPrefab;
    public PropertyIcon PropIconCompareLowerPrefab;
    public PropertyIcon NewEnchantmentTagPrefab;

    /// <summary>
    /// Space between the window's edge and its lines.
    /// </summary>
    public float Margin = 0.25f;

    /// <summary>
    /// Space between two lines.
    /// </summary>
    public float LineSpacing = 0.1f;

    /// <summary>
    /// How far one level of indent moves a left-aligned line in.
    /// </summary>
    public float IndentWidth = 0.5f;

    /// <summary>
    /// Space after a prefix icon and before a new-enchantment tag.
    /// </summary>
    public float IconSpacing = 0.1f;

    /// <summary>
    /// The least width kept before a line's prefix icon when comparisons are shown.
    /// </summary>
    public float CompareIconSlotWidth = 0.5f;

    public float FadeInSeconds = 0.2f;

    public static TooltipManager Instance
    {
        get { return Director.Instance.TooltipManager; }
    }

    /// <summary>
    /// A new empty, hidden tooltip under the manager. Null, with an error, without settings.
    /// </summary>
    public Tooltip CreateTooltip(Tooltip.Settings settings)
    {
        if (settings == null)
        {
            Debug.LogError("Tooltip settings are required to create a tooltip");
            return null;
        }

        GameObject tooltipObject = new GameObject("Tooltip");
        tooltipObject.layer = gameObject.layer;
        tooltipObject.transform.SetParent(transform, false);
        Tooltip tooltip = tooltipObject.AddComponent<Tooltip>();
        tooltip.Initialize(this, settings);
        return tooltip;
    }
}
