/// <summary>
/// The commands keys are mapped to.
/// </summary>
public class Command
{
    public enum Id
    {
        Invalid,
        Close,
        Map,
        Inventory,
        Spellbook,
    }
}
