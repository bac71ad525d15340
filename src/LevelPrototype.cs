using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The kind of a level: how it is built, named and coloured.
/// </summary>
public class LevelPrototype : ArchivePrefabComponent
{
    public bool IsTown;
    public bool IsDungeon;
    public string SceneName;
    public CellSetColorsSet CellSetColors;
    public LocalizedText LevelNameOverride;
    /// <summary>
    /// Floor text with a {Value} token for the floor number.
    /// </summary>
    public LocalizedText FloorText;
    public Gateway EntranceGatewayPrefabOverride;
    public Gateway ExitGatewayPrefabOverride;
    /// <summary>
    /// The look of a dungeon level: its waypoints and wall pieces. None for the town.
    /// </summary>
    public Theme ThemePrefab;
    /// <summary>
    /// The map's size as a fraction (0..1) of its generator's largest.
    /// </summary>
    public float ParamSizePercent = 1f;
    /// <summary>
    /// The fraction (0..1) of its generator's feature slots, such as room slots, the map fills.
    /// </summary>
    public float ParamFeaturePercent = 0.5f;
    /// <summary>
    /// A follower's ghost form lasts CombatManager.GhostFormShortDurationInTurns here.
    /// </summary>
    public bool GhostFormShortDuration;

    /// <summary>
    /// How many kinds of its theme's monsters a level of this kind draws, and how many monsters
    /// it holds.
    /// </summary>
    public int EnemyKindCount = 2;
    public int EnemyCount;

    /// <summary>
    /// Which level awards can be given on a level of this kind.
    /// </summary>
    public bool AwardEnemiesKilledEnabled = true;
    public bool AwardUnlockAllEnabled = true;
    public bool AwardTrapsRemovedEnabled = true;

    public string LocalizeFloorText(int floor)
    {
        string number = floor.ToIntDisplayString();
        return (FloorText != null) ? StringConstruction.Replace(StringConstruction.Token.Value, number, FloorText.Translate()) : number;
    }
}
