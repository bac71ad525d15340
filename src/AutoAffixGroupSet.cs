using System.Collections.Generic;
using AssemblyCSharp;

/// <summary>
/// The affix groups agents get their affixes from.
/// </summary>
public class AutoAffixGroupSet : AutoPrefabSet<AffixGroup>
{
    /// <summary>
    /// Adds to affixSet as many affixes as the quality has (AffixCount), each from a different
    /// group, each picked with the same chance among those the rank allows; fewer when the groups
    /// run out. prefab is the agent's prefab.
    /// </summary>
    public void SelectAffixes(ref ActorSpec.AffixSet affixSet, Actor prefab, int rank, Quality quality, System.Random rand)
    {
        List<AffixGroup> usedGroups = new List<AffixGroup>();
        for (int n = 0; n < quality.AffixCount; n++)
        {
            Picker<AffixPrototype> picker = PickerManager.Instance.NewPicker<AffixPrototype>(rand, null);
            for (int groupIndex = 0; groupIndex < Count; groupIndex++)
            {
                AffixGroup group = this[groupIndex];
                if (group == null || usedGroups.Contains(group))
                {
                    continue;
                }
                foreach (AffixPrototype affix in group.Affixes)
                {
                    if (affix != null && affix.RankMin <= rank)
                    {
                        picker.Add(affix, 1);
                    }
                }
            }
            AffixPrototype chosen = null;
            if (picker.NumChoices > 0)
            {
                picker.Choose(out chosen, false);
            }
            picker.Free();
            if (chosen == null)
            {
                return;
            }
            affixSet.Add(chosen);
            foreach (AffixGroup group in Set)
            {
                if (group != null && group.Affixes.Contains(chosen))
                {
                    usedGroups.Add(group);
                    break;
                }
            }
        }
    }
}
