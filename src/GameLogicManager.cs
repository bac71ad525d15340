using UnityEngine;
using AssemblyCSharp;

/// <summary>
/// The root of the map in play: it owns the systems that live as long as that map does.
/// </summary>
public class GameLogicManager : MonoBehaviour
{
    public WorldSoundManager WorldSoundManagerPrefab;
    public GameModeManager GameModeManagerPrefab;
    public Hud HudPrefab;

    public AwardManager AwardManagerPrefab;

    /// <summary>
    /// The current map's manager, or null between maps.
    /// </summary>
    public static GameLogicManager Instance { get; private set; }

    /// <summary>
    /// The random the map's game logic draws from; a new map makes a new one.
    /// </summary>
    public static System.Random Random { get; private set; }

    public WorldSoundManager WorldSoundManager { get; private set; }

    public GameModeManager GameModeManager { get; private set; }

    public Hud Hud { get; private set; }

    /// <summary>
    /// Null when there is no AwardManagerPrefab.
    /// </summary>
    public AwardManager AwardManager { get; private set; }

    void Awake()
    {
        Instance = this;
        Random = new System.Random(Game.Instance.Random.Next());
        WorldSoundManager = PrefabSystem.InstanceSystem(WorldSoundManagerPrefab, gameObject);
        // Made before the mode, whose UI places the minimap on it.
        Hud = PrefabSystem.InstanceSystem(HudPrefab, gameObject);
        AwardManager = (AwardManagerPrefab != null) ? PrefabSystem.InstanceSystem(AwardManagerPrefab, gameObject) : null;
        GameModeManager = PrefabSystem.InstanceSystem(GameModeManagerPrefab, gameObject);
        GameModeManager.InitializeGameMode();
    }
}
