/// <summary>
/// The base of every item, and the tags item tooltips mark new enchantments with.
/// </summary>
public class BaseItem : Actor
{
    /// <summary>
    /// The tag on an attack line that a new enchantment raised.
    /// </summary>
    public const int NewAttackProperty = 2;
}
