using UnityEngine;

/// <summary>
/// A way into or out of a level.
/// </summary>
public class Gateway : MonoBehaviour
{
    /// <summary>
    /// The actor the gateway stands on the map as.
    /// </summary>
    public Actor Actor { get { return GetComponent<Actor>(); } }
}
