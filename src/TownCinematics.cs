using UnityEngine;

/// <summary>
/// Holds the town intro cinematic prefab, reached through TownManager, and plays it when the
/// town's cinematic queue reaches it.
/// </summary>
public class TownCinematics : MonoBehaviour, ITownCinematic
{
	public Cinematic CinematicTownIntroPrefab;

	public static TownCinematics Instance						{ get { return TownManager.Instance.TownCinematics; } }

	/// <summary>
	/// Plays the intro; Running until it ends, when the town is told it is complete. None when
	/// there is no intro to play.
	/// </summary>
	public TownCinematic.State BeginCinematic(TownCinematic.Id cinematicId)
	{
		Cinematic.Settings settings = new Cinematic.Settings();
		settings.Prefab = CinematicTownIntroPrefab;
		settings.OnComplete = onIntroComplete;
		if (!settings.IsValid || !CinematicManager.Instance.Play(settings))
			return TownCinematic.State.None;
		Debug.Log("Town cinematic " + cinematicId + " begins");
		return TownCinematic.State.Running;
	}

	private void onIntroComplete(Cinematic cinematic, object param)
	{
		Debug.Log("Town cinematic " + TownCinematic.Id.TownIntro + " ends");
		TownManager.Instance.CompleteTownCinematic(this, TownCinematic.Id.TownIntro);
	}
}
