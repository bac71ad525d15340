/*
 * Defines quality prefabs and picks one at random by weight. Quality holds display colours, value,
 * weight, rank range and rank bonus data, and CombatQuality adds scaling, loot, skill and fleeing
 * settings. AutoQualitySet.SelectQuality filters the set's qualities by the special flag, by
 * whether the target actor allows special qualities, by kill count and by rank range. It then
 * draws one from a weighted picker taken from PickerManager.
 */
using UnityEngine;
using System.Collections.Generic;
using AssemblyCSharp;

/// <summary>
/// A quality with combat settings; the actor scale and the multipliers default to 1.
/// </summary>
public class CombatQuality : Quality
{
    [System.Serializable]
    public class ConditionalSkillEntry
    {
        public ConditionalSkill ConditionalSkill;
        public bool QuestBossOnly;
    }

    public bool SaturateLight;
    public Color SaturateColor = Color.red;
    public float ActorScale = 1;
    public float ExperienceMultiplier = 1;
    public float HealthMaxMultiplier = 1f;
    public float DamageMultiplier = 1f;
    public LootTable LootOverride;

    /// <summary>
    /// SelectQuality rejects this quality until the EnemiesKilledCount for the target actor prefab
    /// reaches this number; 0 or less disables the check.
    /// </summary>
    public int KillsRequiredForUse;
    public List<ConditionalSkillEntry> ConditionalSkills;
    public bool FleeRestricted;
    public List<AI.ScaredEvent> ScaredEvents;
}

public class Quality : PropertyKeyComponent
{
    override public PropertyKeyComponentGroup.Enum PropertyGroupEnum
    {
        get { return PropertyKeyComponentGroup.Enum.Quality; }
    }

    public Color Color = Color.white;
    public Color GlowColor = Color.black;
    public Color GlowColorWardrobe = Color.black;
    /// <summary>
    /// Relative chance in SelectQuality; a weight of 0 or less keeps the quality out of the draw.
    /// </summary>
    public int Weight = 1;
    public int Value = 1;
    public float GoldValueMultiplier = 1;
    public bool IsSpecial;
    public LocalizedText DisplayName;
    public bool AlterActorDisplayName;
    public bool FollowersComment;
    public bool AnalyticsReported = true;

    /// <summary>
    /// Allowed band of the target rank as a fraction of the maximum; the defaults 0 and 1 skip the
    /// check entirely.
    /// </summary>
    [Range(0f, 1f)]
    public float RankRangeAllowedMin;
    [Range(0f, 1f)]
    public float RankRangeAllowedMax = 1f;
    public int RankBonusMin;
    public int RankBonusMax;

    public int AffixCount;
}

public class AutoQualitySet : AutoPrefabSet<Quality>
{
    /// <summary>
    /// Returns null when no quality passes the filters. countProps and targetActorPrefab must both
    /// be given for the special and kill checks; without them only specialOnly, rank range and
    /// weight apply.
    /// </summary>
    public Quality SelectQuality(int targetRank, System.Random rand, Actor targetActorPrefab = null, bool specialOnly = false, PropertyCollection countProps = null)
    {
        Quality selectedPrefab = null;

        PickerManager pm = PickerManager.Instance;
        Picker<Quality> qualityPicker = pm.NewPicker<Quality>(rand, null);
        for (int qualityIndex = 0, numQualities = Count; qualityIndex < numQualities; ++qualityIndex)
        {
            Quality qualityPrefab = this[qualityIndex];
            if (specialOnly && !qualityPrefab.IsSpecial)
                continue;

            bool useQuality = true;
            // Special qualities may not be used on things that don't support them.
            if (countProps != null && targetActorPrefab != null)
            {
                var rarityPrefab = qualityPrefab as CombatQuality;
                if (rarityPrefab != null)
                {
                    var agentPrefab = targetActorPrefab as Agent;
                    // The special-quality veto applies only when the target is an Agent; other
                    // actors accept special qualities.
                    if (agentPrefab != null)
                    {
                        if (rarityPrefab.IsSpecial && !agentPrefab.SpecialQualityAllowed)
                        {
                            useQuality = false;
                        }
                    }
                    
                    if (rarityPrefab.KillsRequiredForUse > 0)
                    {
                        // Kills are counted per actor prefab. Example: with KillsRequiredForUse
                        // 10, a count of 7 excludes the quality and a count of 10 allows it.
                        var killCountParams = new PropertyParam(targetActorPrefab);
                        var killCount = countProps.GetInt(Property.EnemiesKilledCount, killCountParams);
                        if (killCount < rarityPrefab.KillsRequiredForUse)
                        {
                            useQuality = false;
                        }
                    }
                }
            }
            // Check rank range
            if (qualityPrefab.RankRangeAllowedMin != 0 || qualityPrefab.RankRangeAllowedMax != 1)
            {
                // Example: with RankRangeAllowedMin 0.5, a ratio of 0.4 excludes the quality and
                // 0.5 keeps it, since both bounds are inclusive.
                float rankRatio = ProgressionManager.RankRatioToMax(targetRank, ProgressionManager.RankMaxContext.Effect);
                if (rankRatio < qualityPrefab.RankRangeAllowedMin || rankRatio > qualityPrefab.RankRangeAllowedMax)
                {
                    useQuality = false;
                }
            }

            if (useQuality && qualityPrefab.Weight > 0)
            {
                // Add the quality to our picker
                qualityPicker.Add(qualityPrefab, qualityPrefab.Weight);
            }
        }

        // Choose a new quality and assign it.
        if (qualityPicker.NumChoices > 0)
        {
            qualityPicker.Choose(out selectedPrefab, false);
        }
        // The picker is freed whether or not a choice was made.
        qualityPicker.Free();

        return selectedPrefab;
    }
}
