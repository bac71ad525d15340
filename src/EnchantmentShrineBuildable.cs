/// <summary>
/// An enchantment shrine that is a town building: upgrading it raises its rank, and with it the
/// highest rank of item it enchants. Its page (UIPageId) is the enchantment shrine's.
/// </summary>
public class EnchantmentShrineBuildable : Buildable
{
}
