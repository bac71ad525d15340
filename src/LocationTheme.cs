using AssemblyCSharp;

/// <summary>
/// A kind of place that level chains are set in; the gauntlet moves from theme to theme.
/// </summary>
public class LocationTheme : ArchivePrefabComponent
{
}
