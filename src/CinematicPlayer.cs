/*
 * Starts its cinematic prefab on Start and returns to the title when the cinematic completes. It
 * also handles music: if the music manager's last clip is MusicPrefab, play resumes at the last
 * recorded time with a half-second fade; otherwise MusicPrefab starts from the beginning.
 */
using UnityEngine;

public class CinematicPlayer : MonoBehaviour
{
	public Cinematic CinematicPrefab;

    Cinematic.CinematicCallback m_onCinematicComplete;

    public AudioClip MusicPrefab;

	// Use this for initialization
	public void Start ()
	{
        m_onCinematicComplete = new Cinematic.CinematicCallback(onCinematicComplete);

		if(CinematicPrefab != null)
		{
	        Cinematic.Settings cinematicSettings = new Cinematic.Settings();
	        cinematicSettings.Prefab = CinematicPrefab;
	        cinematicSettings.OnComplete = m_onCinematicComplete;

	        CinematicManager.Instance.Play(cinematicSettings);
		}

        MusicManager musicManager = MusicManager.Instance;

        float fadeInSeconds = 0.5f;

        // Resuming keeps the same track going from its recorded time instead of restarting it.
        if (musicManager.LastAudioClipPrefab != null &&
            musicManager.LastAudioClipPrefab == MusicPrefab)
        {
            musicManager.Play(MusicManager.MusicPosition.ExplicitTime, musicManager.LastAudioClipPrefab, fadeInSeconds, musicManager.LastAudioClipTime);
        }
        else if(MusicPrefab != null)
        {
            musicManager.Play(MusicManager.MusicPosition.Start, MusicPrefab, -1, -1);
        }
	}	

	void onCinematicComplete(Cinematic cinematic, object userParam)
	{
		Game.Instance.QuitToTitle(false, false);
	}
}
