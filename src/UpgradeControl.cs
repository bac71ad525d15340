using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The upgrade button of a building's page, with the gold it costs in its text.
/// </summary>
public class UpgradeControl : MonoBehaviour
{
    public SpriteTextEx TextPrimary;
    /// <summary>
    /// The cost, with a {Value} token for the gold.
    /// </summary>
    public LocalizedText LocCost;

    /// <summary>
    /// Shown with the next upgrade's cost, or hidden when the building is at its last rank.
    /// </summary>
    public void Configure(Buildable buildable)
    {
        bool canUpgrade = buildable.CanUpgrade();
        gameObject.SetActive(canUpgrade);
        if (canUpgrade)
        {
            SetCost(buildable.GetUpgradeCost());
        }
    }

    public void SetCost(int gold)
    {
        TextPrimary.Text = StringConstruction.Replace(StringConstruction.Token.Value, gold.ToIntDisplayString(), LocCost.Translate());
    }
}
