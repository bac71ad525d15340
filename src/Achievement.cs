using UnityEngine;

/// <summary>
/// One achievement's definition, a prefab in the achievement manager's set: what unlocks it and the
/// parameter of that trigger. The manager unlocks achievements by prefab; the id names it on the
/// platform layer.
/// </summary>
public class Achievement : MonoBehaviour
{
    /// <summary>
    /// The names are the achievement names on the platform layer (e.g. Steam).
    /// </summary>
    public enum Id
    {
        Invalid = 0,
        Pet,
        DieHealthPotion,
        KillSkeleton,
        PickupEnchanted,
        ReachRank2,
    }

    /// <summary>
    /// The game event that unlocks the achievement. None is for those unlocked by id.
    /// </summary>
    public enum Trigger
    {
        None,
        PickupQuality,
        Kill,
        IntPropertyAtLeast,
    }

    public Id AchivementId;
    public Trigger AchievementTrigger;

    /// <summary>
    /// PickupQuality: the quality of the item picked up.
    /// </summary>
    public Quality TriggerParamQualityPrefab;

    /// <summary>
    /// Kill: the prefab of the actor killed.
    /// </summary>
    public Actor TriggerParamActorPrefab;

    /// <summary>
    /// IntPropertyAtLeast: the subject's property and the least value that unlocks.
    /// </summary>
    public PropertyDefinition TriggerParamPropertyDef;
    public int TriggerParamPropertyInt;
}
