using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The spell tree, where spell points are spent. It keeps the dual window settings it was opened
/// with and opens the dual window with them again when it closes. Each of its spells has a
/// button: a spell player one doesn't have is learned for a point and shown in the spellbook as a
/// new spell, in place of the tree until the book closes; an owned one opens the spell upgrade
/// window. While open it takes all input.
/// </summary>
public class SpellTreeUI : MonoBehaviour, IInputListener
{
    /// <summary>
    /// The spells the tree offers, each shown by the button of the same index.
    /// </summary>
    public List<Spell> SpellPrefabs = new List<Spell>();
    public List<UIButtonEx> ButtonSpells = new List<UIButtonEx>();
    /// <summary>
    /// An owned spell's label, "{Value}" its name and "{Rank}" its rank.
    /// </summary>
    public LocalizedText LocSpellOwned;

    private DualWindowUI.Settings m_settingsOnClose;

    /// <summary>
    /// Null when the map's UI has no spell tree.
    /// </summary>
    public static SpellTreeUI Instance
    {
        get { return (GameLogicUI.Instance != null) ? GameLogicUI.Instance.SpellTreeUI : null; }
    }

    public void SpellTreeOpen(DualWindowUI.Settings settingsOnClose)
    {
        m_settingsOnClose = settingsOnClose;
        gameObject.SetActive(true);
        InputManager.Instance.PushListener(this);
        Refresh();
    }

    /// <summary>
    /// Closes the tree; false when it was not open.
    /// </summary>
    public bool SpellTreeClose()
    {
        if (!gameObject.activeSelf)
        {
            return false;
        }
        gameObject.SetActive(false);
        InputManager.Instance.PopListener(this);
        DualWindowUI.Settings settings = CancelDualWindowUIOnClose();
        if (settings.Pages != null)
        {
            DualWindowUI.Instance.Open(settings);
        }
        return true;
    }

    public InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
    {
        return InputEvent.EventResult.Consumed;
    }

    /// <summary>
    /// Takes back the settings to reopen the dual window with, so closing reopens nothing.
    /// </summary>
    public DualWindowUI.Settings CancelDualWindowUIOnClose()
    {
        DualWindowUI.Settings settings = m_settingsOnClose;
        m_settingsOnClose = new DualWindowUI.Settings();
        return settings;
    }

    /// <summary>
    /// Labels each spell's button with its name, and an owned spell's with its rank too, and logs
    /// the tree as it shows.
    /// </summary>
    public void Refresh()
    {
        Player player = Player.GetPlayer(Player.Index.One);
        List<string> labels = new List<string>();
        for (int i = 0; i < SpellPrefabs.Count && i < ButtonSpells.Count; i++)
        {
            Spell spell = player.GetSpell(SpellPrefabs[i]);
            string label = SpellPrefabs[i].TranslateDisplayName();
            if (spell != null)
            {
                label = StringConstruction.Replace(StringConstruction.Token.Value, label, LocSpellOwned.Translate());
                label = StringConstruction.Replace(StringConstruction.Token.Rank, spell.GetRankBase().ToIntDisplayString(), label);
            }
            ButtonSpells[i].Text = label;
            labels.Add(label);
        }
        Debug.LogFormat("Spell tree, {0} spell points: {1}", player.Properties.GetInt(Property.SpellPointsAvailable), string.Join(", ", labels));
    }

    public void OnSpell1() { onSpell(0); }
    public void OnSpell2() { onSpell(1); }
    public void OnSpell3() { onSpell(2); }
    public void OnSpell4() { onSpell(3); }

    private void onSpell(int index)
    {
        Player player = Player.GetPlayer(Player.Index.One);
        Spell spell = player.GetSpell(SpellPrefabs[index]);
        if (spell != null)
        {
            SpellUpgradeUI.Instance.Open(spell);
        }
        else
        {
            spell = player.AcquireSpell(SpellPrefabs[index], Actor.AcquireSpellOption.None);
            if (spell != null)
            {
                SpellbookUI.Instance.OpenSpellbook(player, new DualWindowUI.Settings(), spell, true);
            }
        }
    }
}
