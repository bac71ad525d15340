/// <summary>
/// Picks location themes, favouring those not used lately.
/// </summary>
public class LocationThemeSelector : HistoricalSelector<LocationTheme>
{
}
