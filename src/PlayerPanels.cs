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
}
