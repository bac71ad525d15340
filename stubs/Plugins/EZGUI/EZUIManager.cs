// Stand-in for the sprite-UI kit's EZUIManager: the kit's scene-wide input settings; it dispatches nothing.
using UnityEngine;

public class EZUIManager : MonoBehaviour
{
    /// <summary>Screen pixels a pointer may move from its press point and still count as a tap.</summary>
    public float dragThreshold = 8f;

    /// <summary>The one in the scene, registered when it wakes; null until then.</summary>
    public static EZUIManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }
}
