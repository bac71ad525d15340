/// <summary>
/// Picks level chain prefabs, favouring those not used lately.
/// </summary>
public class LevelChainSelector : HistoricalSelector<LevelChain>
{
}
