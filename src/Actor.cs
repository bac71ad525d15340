using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Anything that stands on a map or in an inventory: the player, enemies, items.
/// </summary>
public class Actor : PropertyKeyComponent, IPropertyOwner
{
    /// <summary>
    /// Identifies one actor for the whole game. Invalid (0) stands for none.
    /// </summary>
    public enum IID
    {
        Invalid = 0,
    }

    private IID m_id;

    public IID Id { get { return m_id; } }

    /// <summary>
    /// The map cell the actor stands on; null while it is not on a map.
    /// </summary>
    public Cell Cell { get; internal set; }

    public override PropertyKeyComponentGroup.Enum PropertyGroupEnum
    {
        get { return PropertyKeyComponentGroup.Enum.Actor; }
    }

    public PropertyCollection Properties { get; private set; }

    public virtual void Awake()
    {
        Properties = new PropertyCollection(this);
    }

    public virtual void Start()
    {
    }

    public virtual void Destroy()
    {
        Object.Destroy(gameObject);
    }

    public override bool Transfer(Archive archive)
    {
        archive.TransferActorId(ref m_id);
        return true;
    }

    /// <summary>
    /// Writes the actor's prefab key and state, or reads them into a new actor instanced from
    /// that prefab. Argument order as its callers use it.
    /// </summary>
    public static bool TransferToFromArchive(ref Actor actor, Archive archive)
    {
        string prefabKey = (actor != null) ? actor.PrefabKey : null;
        if (!archive.TransferPrefabKey(ref prefabKey) || prefabKey == null)
        {
            Debug.LogError("Actor has no prefab key to archive " + actor);
            return false;
        }
        if (archive.IsRead())
        {
            Actor prefab = ArchiveComponentStore.Instance.GetPrefabComponentByKey(prefabKey) as Actor;
            if (prefab == null)
            {
                Debug.LogError("Prefab key does not name an actor " + prefabKey);
                return false;
            }
            actor = Object.Instantiate(prefab);
        }
        return actor.Transfer(archive);
    }
}
