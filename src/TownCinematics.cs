using UnityEngine;

/// <summary>
/// Holds the town intro cinematic prefab, reached through TownManager.
/// </summary>
public class TownCinematics : MonoBehaviour
{
	public Cinematic CinematicTownIntroPrefab;

	public static TownCinematics Instance						{ get { return TownManager.Instance.TownCinematics; } }
}
