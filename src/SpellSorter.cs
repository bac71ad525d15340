using System.Collections.Generic;

/// <summary>
/// The spellbook's order of spells: by family, in the order of the combat manager's magic
/// families (fire, water, electric, earth, nature, cosmic; any other after them), then by name.
/// </summary>
public class SpellSorter : IComparer<Spell>
{
    public static readonly SpellSorter Instance = new SpellSorter();

    public int Compare(Spell a, Spell b)
    {
        int byFamily = familyOrder(a).CompareTo(familyOrder(b));
        return (byFamily != 0) ? byFamily : string.CompareOrdinal(a.TranslateDisplayName(), b.TranslateDisplayName());
    }

    private static int familyOrder(Spell spell)
    {
        CombatManager combat = CombatManager.Instance;
        int order = new List<SpellFamily>
        {
            combat.FireMagicFamilyPrefab,
            combat.WaterMagicFamilyPrefab,
            combat.ElectricMagicFamilyPrefab,
            combat.EarthMagicFamilyPrefab,
            combat.NatureMagicFamilyPrefab,
            combat.CosmicMagicFamilyPrefab,
        }.IndexOf(spell.FamilyPrefab);
        return (order >= 0) ? order : int.MaxValue;
    }
}
