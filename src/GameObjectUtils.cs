using UnityEngine;

/// <summary>
/// Searches over game object hierarchies.
/// </summary>
public static class GameObjectUtils
{
    /// <summary>
    /// The first T on root or below it, depth first; with includeInactive inactive objects are
    /// searched too. Null when there is none.
    /// </summary>
    public static T GetComponentInChildren<T>(Transform root, bool includeInactive) where T : Component
    {
        return root.GetComponentInChildren<T>(includeInactive);
    }
}
