using UnityEngine;

/// <summary>
/// The panel that shows the actor the player targets.
/// </summary>
public class CombatDisplay : MonoBehaviour
{
    /// <summary>
    /// The panel of the map in play, or null when there is none.
    /// </summary>
    public static CombatDisplay Instance { get; private set; }

    /// <summary>
    /// The actor shown; null while the panel is hidden.
    /// </summary>
    public Actor Target { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public void HideDisplay()
    {
        Target = null;
        gameObject.SetActive(false);
    }
}
