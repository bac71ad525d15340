using AssemblyCSharp;

/// <summary>
/// What affixes are given to: their values go into its properties, and it hears of each affix it
/// gains or loses.
/// </summary>
public interface IAffixOwner
{
    PropertyCollection Properties { get; }

    void OnAffixAdded(Affix affix);

    void OnAffixRemoved(Affix affix);
}
