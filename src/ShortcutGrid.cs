/// <summary>
/// The grid of the shortcut bar.
/// </summary>
public class ShortcutGrid : InventoryGrid
{
}
