using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of prefabs that are made and dropped often (sounds, floating text...). Each
/// prefab has its own pool; a freed instance is switched off until it is handed out again.
/// </summary>
public class GameObjectPools : MonoBehaviour
{
    private Dictionary<Component, Stack<Component>> m_freeByPrefab = new Dictionary<Component, Stack<Component>>();
    private Dictionary<Component, Component> m_prefabByInstance = new Dictionary<Component, Component>();

    public static GameObjectPools Instance
    {
        get { return Director.Instance.GameObjectPools; }
    }

    /// <summary>
    /// A switched-on instance of prefab: a freed one when there is one, else a new one; null for
    /// no prefab.
    /// </summary>
    public T NewObject<T>(T prefab) where T : Component
    {
        if (prefab == null)
        {
            return null;
        }
        Stack<Component> free;
        while (m_freeByPrefab.TryGetValue(prefab, out free) && free.Count > 0)
        {
            T pooled = free.Pop() as T;
            if (pooled != null)
            {
                pooled.gameObject.SetActive(true);
                return pooled;
            }
        }

        T instance = Object.Instantiate(prefab);
        m_prefabByInstance[instance] = prefab;
        return instance;
    }

    /// <summary>
    /// Tells the instance's components it is returning to the pool (OnReturningToPool), switches
    /// it off and keeps it for reuse; with reparent it is moved under the pools until then. An
    /// object that no pool made is destroyed instead; null is let be.
    /// </summary>
    public void FreeObject<T>(T instance, bool reparent = false) where T : Component
    {
        if (instance == null)
        {
            return;
        }
        Component prefab;
        if (!m_prefabByInstance.TryGetValue(instance, out prefab))
        {
            Debug.LogError("Freeing an object that no pool made " + instance);
            Object.Destroy(instance.gameObject);
            return;
        }

        instance.gameObject.SendMessage("OnReturningToPool", null, SendMessageOptions.DontRequireReceiver);
        instance.gameObject.SetActive(false);
        if (reparent)
        {
            instance.transform.SetParent(transform, false);
        }
        Stack<Component> free;
        if (!m_freeByPrefab.TryGetValue(prefab, out free))
        {
            free = new Stack<Component>();
            m_freeByPrefab.Add(prefab, free);
        }
        free.Push(instance);
    }
}
