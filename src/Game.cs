using System;
using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// The game in play: its clock, its random source and the systems that live as long as it does.
/// It exists from boot; until a game is started it sits at the title with IsPlaying false.
/// </summary>
public class Game : MonoBehaviour
{
    public static Game Instance { get; private set; }

    /// <summary>
    /// True from the start of a game until it quits to the title.
    /// </summary>
    public static bool IsPlaying
    {
        get { return Instance != null && Instance.m_playing; }
    }

    private bool m_playing;

    public System.Random Random { get; private set; }

    /// <summary>
    /// Game time: it advances by each frame's time.
    /// </summary>
    public GameTime CurrentTime { get; private set; }

    /// <summary>
    /// Null until a manager for the actors exists.
    /// </summary>
    public ActorManager ActorManager { get; private set; }

    void Awake()
    {
        Instance = this;
        Random = new System.Random();
        CurrentTime = GameTime.Zero;
    }

    void Update()
    {
        CurrentTime += TimeSpan.FromSeconds(Time.deltaTime);
    }
}
