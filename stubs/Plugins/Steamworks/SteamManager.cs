// Stand-in for the Steamworks.NET plug-in's SteamManager script, in the game's copy (whose flag is IsInitialized): it starts the Steam API once, pumps its callbacks every frame and shuts it down with itself.
using Steamworks;
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;

    private bool m_initialized;

    /// <summary>
    /// Asking makes the manager when there is none yet.
    /// </summary>
    private static SteamManager Instance
    {
        get { return (s_instance != null) ? s_instance : new GameObject("SteamManager").AddComponent<SteamManager>(); }
    }

    public static bool IsInitialized
    {
        get { return Instance.m_initialized; }
    }

    void Awake()
    {
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_initialized = SteamAPI.Init();
    }

    void OnDestroy()
    {
        if (s_instance != this)
        {
            return;
        }
        s_instance = null;
        if (m_initialized)
        {
            SteamAPI.Shutdown();
        }
    }

    void Update()
    {
        if (m_initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }
}
