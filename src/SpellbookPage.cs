using UnityEngine;

/// <summary>
/// A page of the spellbook: the spell it shows, effects for a spell just learned, and an image of
/// the spell that can be taken off the page.
/// </summary>
public class SpellbookPage : BookUIPage
{
    public SpriteTextEx TextName;
    public GameObject NewSpellEffect;
    public PackedSpriteEx DragImage;

    private Vector3 m_dragImageHome;

    public Spell Spell { get; private set; }

    void Awake()
    {
        m_dragImageHome = DragImage.Trans.localPosition;
    }

    /// <summary>
    /// Shows the spell; null leaves the page blank.
    /// </summary>
    public void Configure(Spell spell)
    {
        Spell = spell;
        TextName.Text = (spell != null) ? spell.TranslateDisplayName() : string.Empty;
        NewSpellEffect.SetActive(false);
        HideDragImage();
        Debug.LogFormat("Spellbook page {0}: {1}", PageIndex + 1, TextName.Text);
    }

    public void ShowNewSpellEffects()
    {
        NewSpellEffect.SetActive(true);
        Debug.Log("New spell: " + TextName.Text);
    }

    /// <summary>
    /// The spell's image at its place on the page, shown when show; null for a blank page.
    /// </summary>
    public PackedSpriteEx GetDraggableSpell(bool show)
    {
        if (Spell == null)
        {
            return null;
        }
        DragImage.Trans.localPosition = m_dragImageHome;
        DragImage.gameObject.SetActive(show);
        return DragImage;
    }

    /// <summary>
    /// Puts the spell's image back on the page, hidden.
    /// </summary>
    public void HideDragImage()
    {
        DragImage.gameObject.SetActive(false);
        DragImage.Trans.localPosition = m_dragImageHome;
    }
}
