using UnityEngine;
using AssemblyCSharp;



/// <summary>
/// Prefabs may be edited here 
/// </summary>
public class AchievementSet : AutoPrefabSet<Achievement>
{
}
