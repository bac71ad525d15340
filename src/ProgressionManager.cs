using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The game's growth curves: health, damage and experience by rank, and the attributes' effect.
/// Each curve is linear from its value at rank 1, as is the experience each next rank needs.
/// </summary>
public class ProgressionManager : MonoBehaviour
{
    public enum RankMaxContext
    {
        Effect,
    }

    public int RankMaxEffect = 50;
    public float HealthAtRank1 = 100f;
    public float HealthPerRank = 20f;
    public float DamageAtRank1 = 10f;
    public float DamagePerRank = 2f;
    public int KillExperienceAtRank1 = 10;
    public int KillExperiencePerRank = 5;
    /// <summary>
    /// The experience that takes a player from rank 1 to 2; each rank after needs
    /// ExperiencePerRank more than the one before it.
    /// </summary>
    public int ExperienceToRank2 = 100;
    public int ExperiencePerRank = 200;
    /// <summary>
    /// Percent added per point of stamina to max health, and per point of power to damage.
    /// </summary>
    public float HealthPercentPerStamina = 2f;
    public float DamagePercentPerPower = 2f;

    public static ProgressionManager Instance
    {
        get { return Game.Instance.ProgressionManager; }
    }

    /// <summary>
    /// The rank's share of the context's top rank, 0..1.
    /// </summary>
    public static float RankRatioToMax(int rank, RankMaxContext context)
    {
        return Mathf.Clamp((float)rank / Instance.RankMaxEffect, 0f, 1f);
    }

    public float CalculateHealthByRank(int rank)
    {
        return HealthAtRank1 + HealthPerRank * (rank - 1);
    }

    /// <summary>
    /// The damage curve at rank, scaled by multiplier.
    /// </summary>
    public float GetDamageAtRank(int rank, float multiplier)
    {
        return (DamageAtRank1 + DamagePerRank * (rank - 1)) * multiplier;
    }

    public int CalculateKillExperience(int rank)
    {
        return KillExperienceAtRank1 + KillExperiencePerRank * (rank - 1);
    }

    /// <summary>
    /// The experience in all that a player has on reaching the rank.
    /// </summary>
    public int CalculateExperienceForRank(int rank)
    {
        return ExperienceToRank2 * (rank - 1) + ExperiencePerRank * (rank - 1) * (rank - 2) / 2;
    }

    public float GetAttribMaxHealthMultiplier(IPropertyOwner owner)
    {
        return 1f + owner.Properties.GetInt(Property.AttributeStamina) * HealthPercentPerStamina / 100f;
    }

    public float GetAttribDamageMultiplier(IPropertyOwner owner)
    {
        return 1f + owner.Properties.GetInt(Property.AttributePower) * DamagePercentPerPower / 100f;
    }
}
