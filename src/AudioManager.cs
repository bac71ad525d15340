using UnityEngine;

/// <summary>
/// The app's audio root: it makes the music player, which plays for the whole run.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public MusicManager MusicManagerPrefab;

    public static AudioManager Instance { get; private set; }

    public MusicManager MusicManager { get; private set; }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        MusicManager = MusicManager.Instantiate(this, MusicManagerPrefab);
    }
}
