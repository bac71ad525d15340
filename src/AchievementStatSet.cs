using UnityEngine;
using AssemblyCSharp;


/// <summary>
/// Set of prefabs defining achievement stats, the user may edit these prefabs
/// </summary>
public class AchievementStatSet : AutoPrefabSet<AchievementStat>
{
}
