/// <summary>
/// How loot from a loot table is made and given.
/// </summary>
public class LootEval
{
    [System.Flags]
    public enum Option
    {
        None = 0,
    }
}
