/// <summary>
/// A weapon cast from the shortcut inventory: its execute skill is the spell.
/// </summary>
public class Spell : Weapon
{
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
