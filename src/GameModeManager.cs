using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// What a map is played as (dungeon or town): made by the map's GameLogicManager, it sets up the
/// mode and its UI and hears when play begins on the map.
/// </summary>
public class GameModeManager : MonoBehaviour
{
    public GameModeUI GameModeUIPrefab;

    /// <summary>
    /// Null between maps.
    /// </summary>
    public static GameModeManager Instance
    {
        get
        {
            GameLogicManager gameLogicManager = GameLogicManager.Instance;
            return (gameLogicManager != null) ? gameLogicManager.GameModeManager : null;
        }
    }

    public GameModeUI GameModeUI { get; private set; }

    /// <summary>
    /// Makes the mode's UI.
    /// </summary>
    public virtual void InitializeGameMode()
    {
        if (GameModeUIPrefab != null)
        {
            GameModeUI = PrefabSystem.InstanceSystem(GameModeUIPrefab, gameObject);
            GameModeUI.InitializeGameModeUI();
        }
    }

    /// <summary>
    /// The first time play begins on this map (it was just generated).
    /// </summary>
    public virtual void OnBeginFirstPlay(MapBase map, Player player)
    {
    }

    /// <summary>
    /// Each time play begins on this map, after OnBeginFirstPlay on the first.
    /// </summary>
    public virtual void OnBeginPlay(MapBase map, Player player)
    {
    }

    /// <summary>
    /// Once the map and its actors are all in place.
    /// </summary>
    public virtual void OnMapReady(MapBase map, Player player)
    {
    }
}
