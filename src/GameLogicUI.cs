using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The root of the UI of the map in play: it owns the UI systems that live as long as that map.
/// </summary>
public class GameLogicUI : MonoBehaviour
{
    public FloatyManager FloatyManagerPrefab;

    /// <summary>
    /// The current map's UI, or null between maps.
    /// </summary>
    public static GameLogicUI Instance { get; private set; }

    public FloatyManager FloatyManager { get; private set; }

    void Awake()
    {
        Instance = this;
        FloatyManager = PrefabSystem.InstanceSystem(FloatyManagerPrefab, gameObject);
    }
}
