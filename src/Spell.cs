/// <summary>
/// A weapon cast from the shortcut inventory: its execute skill is the spell.
/// </summary>
public class Spell : Weapon
{
    /// <summary>
    /// The family of the spell's skill; null when it has none or it is not a spell family.
    /// </summary>
    public SpellFamily FamilyPrefab
    {
        get { return (ExecuteSkillPrototype != null) ? ExecuteSkillPrototype.FamilyPrefab as SpellFamily : null; }
    }

    /// <summary>
    /// A silenced holder puts its spell away: an equipped spell comes off. Nothing puts it back
    /// on when the silence ends; the silence modifier does that for the player.
    /// </summary>
    public override void OnContainerSilenced(bool silenced)
    {
        if (silenced && IsEquipped)
        {
            Equip(false, EquipOption.None);
        }
    }
}
