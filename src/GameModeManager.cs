using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// What a map is played as (dungeon or town): made by the map's GameLogicManager, it sets up the
/// mode and its UI and hears when play begins on the map.
/// </summary>
public class GameModeManager : MonoBehaviour
{
    public GameModeUI GameModeUIPrefab;
    public GameModeInputListener InputListenerPrefab;
    /// <summary>
    /// The world camera's orthographic size as play begins on the map.
    /// </summary>
    public float CameraZoom;

    private GameModeInputListener m_inputListener;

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
    /// Makes the mode's UI and its input listener, which stays on the input stack until the mode
    /// goes with its map.
    /// </summary>
    public virtual void InitializeGameMode()
    {
        if (GameModeUIPrefab != null)
        {
            GameModeUI = PrefabSystem.InstanceSystem(GameModeUIPrefab, gameObject);
            GameModeUI.InitializeGameModeUI();
        }
        if (InputListenerPrefab != null)
        {
            m_inputListener = PrefabSystem.InstanceSystem(InputListenerPrefab, gameObject);
            InputManager.Instance.PushListener(m_inputListener);
        }
    }

    void OnDestroy()
    {
        if (m_inputListener != null)
        {
            InputManager.Instance.PopListener(m_inputListener);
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
    /// Sets the world camera to CameraZoom over the point x, y.
    /// </summary>
    protected void PlaceWorldCamera(float x, float y)
    {
        CameraManager.Instance.SetCamerasOrthographicSize(CameraManager.CameraSet.World, CameraZoom);
        Transform worldCamera = CameraManager.Instance.MainCamera.transform;
        worldCamera.position = new Vector3(x, y, worldCamera.position.z);
    }

    /// <summary>
    /// Once the map and its actors are all in place.
    /// </summary>
    public virtual void OnMapReady(MapBase map, Player player)
    {
    }
}
