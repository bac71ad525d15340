using System;
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// Singleton entry point for allocating pooled pickers
public class PickerManager : MonoBehaviour
{
    /// <summary>
    /// Weight lists are always List&lt;int&gt;, so one pool serves every content type.
    /// </summary>
    private ObjectPool<List<int>> m_weightListPool;

    // Pools of content lists and pickers, keyed by content type
    private Dictionary<Type, IObjectPool> m_contentListPoolCollection;
    /// <summary>
    /// Each pool is stored untyped and cast back by typeof(ContentType). A key must only ever map
    /// to the pool for that same type, or the cast throws.
    /// </summary>
    private Dictionary<Type, IObjectPool> m_pickerPoolCollection;

    public static PickerManager Instance
    {
        get
        {
            return Director.Instance.PickerManager;
        }
    }

    // Allocate and properly initialize the object pool
    public static PickerManager Instantiate(Transform parent, PickerManager pickerManagerPrefab)
    {
        // The pools are created here and not in Awake. An instance made any other way has null
        // pools and cannot hand out pooled pickers.
        var instance = UnityEngine.Object.Instantiate(pickerManagerPrefab);

        if (instance == null)
        {
            UnityEngine.Debug.LogError("Unable to alloate picker manager using prefab " + pickerManagerPrefab);
            return null;
        }

        instance.gameObject.transform.parent = parent;
        instance.m_weightListPool = new HeapObjectPool<List<int>>(4);
        instance.m_contentListPoolCollection = new Dictionary<Type, IObjectPool>(4);
        instance.m_pickerPoolCollection = new Dictionary<Type, IObjectPool>(4);

        return instance;
    }

    /// <summary>
    /// A per-type pool is created the first time that content type is requested.
    /// </summary>
    private Picker<ContentType> getPickerFromPool<ContentType>()
    {
        IObjectPool objectPool;
        if(!m_pickerPoolCollection.TryGetValue(typeof(ContentType), out objectPool))
        {
            // Create a new object pool
            objectPool = new HeapObjectPool<Picker<ContentType>>(4);
            m_pickerPoolCollection.Add(typeof(ContentType), objectPool);
        }

        var strongObjectPool = (ObjectPool<Picker<ContentType>>)objectPool;
        return strongObjectPool.New();
    }

    private List<ContentType> getContentListFromPool<ContentType>()
    {
        IObjectPool objectPool;
        if(!m_contentListPoolCollection.TryGetValue(typeof(ContentType), out objectPool))
        {
            // Create a new object pool
            objectPool = new HeapObjectPool<List<ContentType>>(4);
            m_contentListPoolCollection.Add(typeof(ContentType), objectPool);
        }

        var strongObjectPool = (ObjectPool<List<ContentType>>)objectPool;
        return strongObjectPool.New();
    }

    // Return a pooled instance of a Picker
    public Picker<ContentType> NewPicker<ContentType>(System.Random rand, ContentType invalidElement, bool pooled = true)
    {
        // If we are not using the pool, we default to a local allactor
        if(!pooled)
        {
            // An unpooled picker gets fresh lists and a null manager, so its Free does nothing.
            var nonpoolablePicker = new Picker<ContentType>();
            nonpoolablePicker.Initialize(rand, invalidElement, new List<ContentType>(), new List<int>(), null);
            return nonpoolablePicker;
        }

        // We want a valid, empty picker every time we get one, so we need to pull from several pools
        var picker = getPickerFromPool<ContentType>();
        var weightList = m_weightListPool.New();
        var contentList = getContentListFromPool<ContentType>();

        // Actually initialie and bind the picker!
        picker.Initialize(rand, invalidElement, contentList, weightList, this);

        return picker;
    }

    // Use this to return a picker back to the picker pool
    public void FreePicker<ContentType>(Picker<ContentType> picker)
    {
        // This also rejects unpooled pickers, whose manager is null.
        if(picker.PooledPickerManager != this)
        {
            Debug.LogWarning("Tried to free picker not beloninging to this picker manager, ignoring. picker=" + picker);
            return;
        }

        IObjectPool objectPool;
        if (!m_pickerPoolCollection.TryGetValue(typeof(ContentType), out objectPool))
        {
            // On these early returns the picker keeps its lists and is not returned to any pool.
            Debug.LogError("Freeing picker, but there is no associated picker pool " + picker);
            return;
        }

        var pickerPool = (ObjectPool<Picker<ContentType>>)objectPool;

        IObjectPool contentListObjectPool;
        if (!m_contentListPoolCollection.TryGetValue(typeof(ContentType), out contentListObjectPool))
        {
            Debug.LogError("Freeing picker, but there is no associated content list pool " + picker);
            return;
        }

        var listPool = (ObjectPool<List<ContentType>>)contentListObjectPool;

        
        List<int> weightList;
        List<ContentType> contentList;

        // Unbind first so the picker no longer refers to lists that are about to be reused by
        // another picker.
        picker.UnbindLists(out contentList, out weightList);
        weightList.Clear();
        m_weightListPool.Free(weightList);

        contentList.Clear();
        listPool.Free(contentList);

        pickerPool.Free(picker);
    }
}
