using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// What the player's panels ask of the player.
/// </summary>
public partial class Player
{
    /// <summary>
    /// Whether the character panel's spell points lead to a spell tree: the map's UI has one.
    /// </summary>
    public bool CanUpgradeSpellsViaAvatarUI()
    {
        return SpellTreeUI.Instance != null;
    }

    /// <summary>
    /// Spends an attribute point on the attribute's base, which rises by one. False, with nothing
    /// spent, when no point is left.
    /// </summary>
    public bool SpendAttributePoint(Property attributeBase)
    {
        int points = Properties.GetInt(Property.AttributePointsAvailable);
        if (points < 1)
        {
            Debug.Log(TranslateDisplayName() + " has no attribute point to spend on " + attributeBase);
            return false;
        }
        Properties.SetInt(attributeBase, Properties.GetInt(attributeBase) + 1);
        Properties.SetInt(Property.AttributePointsAvailable, points - 1);
        Debug.LogFormat("{0} raised {1} to {2}, {3} attribute points left", TranslateDisplayName(), attributeBase, Properties.GetInt(attributeBase), points - 1);
        return true;
    }
}
