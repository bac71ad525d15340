using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The window where a spell is upgraded: OK raises its rank for one of player one's spell points;
/// cancelling puts it away.
/// </summary>
public class SpellUpgradeUI : MonoBehaviour
{
    public SpriteTextEx TextUpgrade;
    /// <summary>
    /// "{Value}" the spell's name, "{Rank}" the rank it would reach.
    /// </summary>
    public LocalizedText LocUpgrade;

    private Spell m_spell;

    /// <summary>
    /// Null when the map's UI has no spell upgrade window.
    /// </summary>
    public static SpellUpgradeUI Instance
    {
        get { return (GameLogicUI.Instance != null) ? GameLogicUI.Instance.SpellUpgradeUI : null; }
    }

    public void Open(Spell spell)
    {
        m_spell = spell;
        string text = StringConstruction.Replace(StringConstruction.Token.Value, spell.TranslateDisplayName(), LocUpgrade.Translate());
        TextUpgrade.Text = StringConstruction.Replace(StringConstruction.Token.Rank, (spell.GetRankBase() + 1).ToIntDisplayString(), text);
        gameObject.SetActive(true);
        Debug.Log(TextUpgrade.Text);
    }

    /// <summary>
    /// The spell is upgraded, if the player can, and the window put away; the spell tree, when
    /// open, shows the new rank.
    /// </summary>
    public void OnUpgrade()
    {
        bool upgraded = Player.GetPlayer(Player.Index.One).UpgradeSpell(m_spell);
        OnCancel();
        if (upgraded && SpellTreeUI.Instance.gameObject.activeSelf)
        {
            SpellTreeUI.Instance.Refresh();
        }
    }

    public void OnCancel()
    {
        m_spell = null;
        gameObject.SetActive(false);
    }
}
