using AssemblyCSharp;

/// <summary>
/// A side in fights. Actors of different teams are hostile to each other; the damage a team deals
/// is scaled by its multiplier.
/// </summary>
public class Team : ArchivePrefabComponent
{
    public float DamageMultiplier = 1f;
}
