using System.Collections.Generic;
using AssemblyCSharp;

/// <summary>
/// A kind of place that level chains are set in; the gauntlet moves from theme to theme.
/// </summary>
public class LocationTheme : ArchivePrefabComponent
{
    /// <summary>
    /// The monsters that live in this kind of place.
    /// </summary>
    public List<Actor> EnemyPrefabs = new List<Actor>();
}
