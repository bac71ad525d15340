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

    /// <summary>
    /// The T on the first active object with the tag; null when there is none, or for no tag.
    /// </summary>
    public static T FindWithTag<T>(string tag) where T : Component
    {
        if (string.IsNullOrEmpty(tag))
        {
            return null;
        }
        foreach (Transform transform in (Transform[])Object.FindObjectsOfType(typeof(Transform)))
        {
            if (transform.gameObject.tag == tag && transform.gameObject.activeInHierarchy)
            {
                return transform.GetComponent<T>();
            }
        }
        return null;
    }
}
