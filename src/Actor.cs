using System.Collections.Generic;
using System.IO;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Anything that stands on a map or in an inventory: the player, enemies, items. An actor is
/// instanced from a prefab (its ParentPrefab), gets an id that is unique for the whole game from
/// the ActorManager, and may stand on one cell of a map and sit in one inventory slot at a time.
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

    [System.Flags]
    public enum Status
    {
        None = 0,
        Dead = 1 << 0,
        BoundsBlockingDisabled = 1 << 1,
        VisibilityFullWhenActive = 1 << 2,
        DisableRevealing = 1 << 3,
        SkipNextAction = 1 << 4,
        WardrobeDisabled = 1 << 5,
        DestroyImmediateOnDie = 1 << 6,
    }

    [System.Flags]
    public enum ChangeLocationFlag
    {
        None = 0,
    }

    /// <summary>
    /// What happened to an actor in one of this actor's inventories.
    /// </summary>
    public enum InventoryChange
    {
        Added,
        Removed,
        Equipped,
        Unequipped,
    }

    /// <summary>
    /// The actor's class, tested with IsA; null for none.
    /// </summary>
    public ActorClass ActorClassPrefab;

    public LocalizedText DisplayName;

    /// <summary>
    /// The values every instance starts with; a loaded one then takes its saved values over them.
    /// </summary>
    public PropertyCollectionPrototype InitialProperties;

    /// <summary>
    /// The inventories the actor is made with; none means it has no inventory collection.
    /// </summary>
    public List<InventoryPrototype> InventoryPrototypes;

    /// <summary>
    /// Scale the damage and defense curves at the actor's rank; 0 or less gives no defense base.
    /// </summary>
    public float AttackMultiplier = 1f;
    public float DefenseMultiplier = 1f;

    private IID m_id;
    private Actor m_parentPrefab;
    private Status m_status;
    private System.Random m_random;
    private Transform m_trans;
    private Combat m_combat;
    private MapBase m_map;
    private Cell m_cell;
    private MapCoord m_coord = MapCoord.Invalid;
    private MapCoord m_prevCoord = MapCoord.Invalid;
    private InventoryCollection m_inventories;
    private InventoryLocation m_inventoryLocation = InventoryLocation.Invalid;
    private bool m_saved = true;

    public IID Id { get { return m_id; } }

    /// <summary>
    /// The prefab this actor was instanced from; null for a prefab.
    /// </summary>
    public Actor ParentPrefab { get { return m_parentPrefab; } }

    public override PropertyKeyComponentGroup.Enum PropertyGroupEnum
    {
        get { return PropertyKeyComponentGroup.Enum.Actor; }
    }

    public PropertyCollection Properties { get; private set; }

    public Transform Trans { get { return m_trans; } }

    /// <summary>
    /// The Combat component on the actor's GameObject, or null.
    /// </summary>
    public Combat Combat { get { return m_combat; } }

    /// <summary>
    /// The random the actor draws from: its spec's, else its map's, else the game's.
    /// </summary>
    public System.Random Random
    {
        get
        {
            if (m_random == null)
            {
                m_random = Game.Instance.Random;
            }
            return m_random;
        }
    }

    /// <summary>
    /// Whether the actor is written when its inventory is saved. A dead actor is not, unless set
    /// again.
    /// </summary>
    public bool Saved
    {
        get { return m_saved; }
        set { m_saved = value; }
    }

    /// <summary>
    /// The map the actor belongs to, or null. It may belong to a map without standing on a cell.
    /// </summary>
    public Map Map { get { return m_map as Map; } }

    /// <summary>
    /// The map cell the actor stands on; null while it is not on a map.
    /// </summary>
    public Cell Cell { get { return m_cell; } }

    /// <summary>
    /// The coordinate of the actor's cell; Invalid while it stands on none.
    /// </summary>
    public MapCoord Coord { get { return m_coord; } }

    /// <summary>
    /// Where the actor stood before its last move; Invalid when it came from off the map.
    /// </summary>
    public MapCoord PrevCoord { get { return m_prevCoord; } }

    /// <summary>
    /// Null until the actor has inventories (InventoryPrototypes or AddInventoryCollection).
    /// </summary>
    public InventoryCollection Inventories { get { return m_inventories; } }

    /// <summary>
    /// The inventory slot the actor sits in; Invalid when it is in none.
    /// </summary>
    public InventoryLocation InventoryLocation { get { return m_inventoryLocation; } }

    #region lifecycle
    /// <summary>
    /// Gives the actor its property collection, its inventories and an id of its own.
    /// </summary>
    public virtual void Awake()
    {
        m_trans = transform;
        m_map = null;
        m_cell = null;
        m_coord = MapCoord.Invalid;
        m_prevCoord = MapCoord.Invalid;
        m_inventoryLocation = InventoryLocation.Invalid;
        m_combat = GetComponent<Combat>();
        Properties = new PropertyCollection(this);

        m_inventories = null;
        if (InventoryPrototypes != null && InventoryPrototypes.Count > 0)
        {
            AddInventoryCollection();
            foreach (InventoryPrototype prototype in InventoryPrototypes)
            {
                m_inventories.GetInventoryByPrototype(prototype, true);
            }
        }

        m_id = IID.Invalid;
        ActorManager actorManager = ActorManager.Instance;
        if (actorManager != null)
        {
            m_id = actorManager.NewActorId();
            actorManager.AddActor(this);
        }
    }

    public virtual void Start()
    {
    }

    /// <summary>
    /// Runs once on every new instance, created or loaded, before it is placed and before a load
    /// reads its state.
    /// </summary>
    public virtual void OnCreate()
    {
    }

    /// <summary>
    /// Runs once the actor is created and placed, or loaded with everything it carries.
    /// </summary>
    public virtual void OnReady(bool wasLoadedFromArchive)
    {
    }

    /// <summary>
    /// Told when the map the actor is on has been generated or loaded.
    /// </summary>
    public virtual void OnMapReady(MapBase map, Player player)
    {
    }

    /// <summary>
    /// Told when a pool takes the actor back for reuse.
    /// </summary>
    public virtual void OnReturningToPool()
    {
    }

    public virtual void OnPropertyChanged(PropertyChange change)
    {
    }

    /// <summary>
    /// Instances the spec's prefab under the map (when given), gives it its random, initial
    /// values, rank and generation, then runs OnCreate and sends OnActorCreated to its
    /// components. The caller places it and makes it ready. Null, with an error, for a spec with
    /// no prefab.
    /// </summary>
    internal static Actor Create(ActorSpec spec, MapBase map)
    {
        if (spec == null || spec.Prefab == null)
        {
            Debug.LogError("No actor prefab to create");
            return null;
        }
        System.Random rand = spec.Rand;
        Map gridMap = map as Map;
        if (rand == null && gridMap != null)
        {
            rand = gridMap.Rand;
        }
        Actor actor = (map != null) ? Object.Instantiate(spec.Prefab, map.transform) : Object.Instantiate(spec.Prefab);
        actor.m_map = map;
        actor.initialize(spec.Prefab, rand);
        if (spec.Rank > 0)
        {
            actor.Properties.SetInt(Property.RankBase, spec.Rank);
        }
        if (spec.Generation > 0)
        {
            actor.Properties.SetInt(Property.Generation, spec.Generation);
        }

        actor.OnCreate();
        actor.SendMessage("OnActorCreated", actor, SendMessageOptions.DontRequireReceiver);
        return actor;
    }

    /// <summary>
    /// Binds a new instance to its prefab and random and gives it the prefab's initial values,
    /// which a load then overwrites where it has saved ones.
    /// </summary>
    private void initialize(Actor prefab, System.Random rand)
    {
        m_parentPrefab = prefab;
        m_random = rand;
        if (InitialProperties != null)
        {
            Properties.AddPrototypeValues(InitialProperties, Random);
        }
    }

    /// <summary>
    /// Takes the actor and everything it carries out of play: its inventories' actors are
    /// destroyed, it leaves its inventory slot and its cell, and its id no longer finds it. The
    /// object itself goes at the end of the frame.
    /// </summary>
    public virtual void Destroy()
    {
        if (m_inventories != null)
        {
            m_inventories.DestroyContents();
        }
        ChangeInventoryLocation(InventoryLocation.Invalid);
        leaveCell();
        m_map = null;

        ActorManager actorManager = ActorManager.Instance;
        if (actorManager != null)
        {
            actorManager.RemoveActor(this);
        }
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// Marks the actor dead and not saved, takes it out of its inventory slot and destroys it
    /// when isDestroyedOnDie says so.
    /// </summary>
    public virtual void OnDie(Actor killer)
    {
        SetStatus(Status.Dead, true);
        Saved = false;
        ChangeInventoryLocation(InventoryLocation.Invalid);
        if (isDestroyedOnDie())
        {
            Destroy();
        }
    }

    protected virtual bool isDestroyedOnDie()
    {
        return true;
    }

    /// <summary>
    /// A copy made by saving the actor, with what it carries, and loading it again with fresh
    /// ids. The copy is on no map and in no inventory.
    /// </summary>
    public Actor Clone()
    {
        MemoryStream stream = new MemoryStream();
        Archive write = new Archive(Archive.Mode.Write, stream, ArchiveComponentStore.Instance, Archive.Flag.None);
        Actor original = this;
        if (!TransferToFromArchive(ref original, write))
        {
            Debug.LogError("Unable to write actor to clone " + this);
            return null;
        }
        stream.Position = 0;
        Archive read = new Archive(Archive.Mode.Read, stream, ArchiveComponentStore.Instance, Archive.Flag.AssignNewActorIds);
        Actor copy = null;
        if (!TransferToFromArchive(ref copy, read))
        {
            Debug.LogError("Unable to read clone of actor " + this);
            return null;
        }
        return copy;
    }
    #endregion

    #region class, name, rank
    /// <summary>
    /// True when the actor's class is actorClass or descends from it; false for null.
    /// </summary>
    public bool IsA(ActorClass actorClass)
    {
        return ActorClassPrefab != null && ActorClassPrefab.IsA(actorClass);
    }

    public string TranslateDisplayName()
    {
        bool isProperName;
        return TranslateDisplayName(out isProperName);
    }

    /// <summary>
    /// The translated DisplayName. With none, or an empty translation, it is null when allowNull
    /// is set and the prefab's object name otherwise.
    /// </summary>
    public virtual string TranslateDisplayName(out bool isProperName, bool allowNull = false)
    {
        isProperName = false;
        if (DisplayName != null)
        {
            string text = DisplayName.Translate(LocalizedText.TranslateFlag.None);
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }
        }
        if (allowNull)
        {
            return null;
        }
        return (m_parentPrefab != null) ? m_parentPrefab.name : name;
    }

    public int GetRank()
    {
        return Properties.GetInt(Property.Rank);
    }

    public int GetRankBase()
    {
        return Properties.GetInt(Property.RankBase);
    }

    public float GetAttackMultiplier()
    {
        return AttackMultiplier;
    }

    public float GetDefenseMultiplier()
    {
        return DefenseMultiplier;
    }
    #endregion

    #region status
    public bool TestStatus(Status status)
    {
        return (m_status & status) != 0;
    }

    public void SetStatus(Status status, bool on)
    {
        if (on)
        {
            m_status |= status;
        }
        else
        {
            m_status &= ~status;
        }
    }

    /// <summary>
    /// Sets or clears the status on each equipped actor of the inventory with that id.
    /// </summary>
    public void SetEquippedStatus(Inventory.Id inventoryId, Status status, bool on)
    {
        Inventory inventory = GetInventoryById(inventoryId);
        if (inventory == null)
        {
            return;
        }
        foreach (Actor actor in inventory.EnumerateActors(Inventory.EnumerateOption.EquippedActors))
        {
            actor.SetStatus(status, on);
        }
    }

    public virtual bool IsAlive()
    {
        return !TestStatus(Status.Dead);
    }
    #endregion

    #region map location
    /// <summary>
    /// True while the actor stands on a cell of a map.
    /// </summary>
    public bool IsInWorld()
    {
        return m_cell != null;
    }

    /// <summary>
    /// Moves the actor to a map, onto the cell at newCoord; with Invalid it belongs to the map
    /// without standing on it, and with no map it belongs to none.
    /// </summary>
    public virtual void ChangeMap(MapBase newMap, MapCoord newCoord, bool isFromArchive = false)
    {
        Cell cell = null;
        if (newMap != null && newCoord != MapCoord.Invalid)
        {
            cell = findCell(newMap, newCoord);
            if (cell == null)
            {
                return;
            }
        }
        leaveCell();
        m_map = newMap;
        if (newMap != null && m_trans.parent != newMap.transform)
        {
            m_trans.SetParent(newMap.transform, false);
        }
        if (cell != null)
        {
            enterCell(cell);
        }
        updateHierarchy();
    }

    /// <summary>
    /// Moves the actor to the cell at coord on its own map; Invalid takes it off the map.
    /// </summary>
    public bool ChangeLocation(MapCoord coord, ChangeLocationFlag flags)
    {
        if (m_map == null)
        {
            Debug.LogError("Actor " + this + " has no map to move to " + coord + " on");
            return false;
        }
        Cell cell = null;
        if (coord != MapCoord.Invalid)
        {
            cell = findCell(m_map, coord);
            if (cell == null)
            {
                return false;
            }
        }
        leaveCell();
        if (cell != null)
        {
            enterCell(cell);
        }
        updateHierarchy();
        return true;
    }

    /// <summary>
    /// Moves the actor to the cell, which must be on its map; null takes it off the map.
    /// </summary>
    public bool ChangeLocation(Cell cell, ChangeLocationFlag flags)
    {
        if (cell == null)
        {
            return ChangeLocation(MapCoord.Invalid, flags);
        }
        if (cell.Map != m_map)
        {
            Debug.LogError("Cell " + cell + " is not on the map of actor " + this);
            return false;
        }
        return ChangeLocation(cell.Coord, flags);
    }

    /// <summary>
    /// Steps between the two actors' cells, diagonals counting one; -1 unless both stand on the
    /// same map.
    /// </summary>
    public int TileDistanceTo(Actor actor)
    {
        if (actor == null || !IsInWorld() || !actor.IsInWorld() || actor.m_map != m_map)
        {
            return -1;
        }
        return (actor.m_coord - m_coord).Length;
    }

    public virtual Vector3 GetMissilePointWorld()
    {
        return m_trans.position;
    }

    private Cell findCell(MapBase mapBase, MapCoord coord)
    {
        Map map = mapBase as Map;
        Cell cell = (map != null) ? map.GetCell(coord) : null;
        if (cell == null)
        {
            Debug.LogError("No cell at " + coord + " on map " + mapBase + " for actor " + this);
        }
        return cell;
    }

    private void enterCell(Cell cell)
    {
        cell.AddActor(this);
        m_cell = cell;
        m_coord = cell.Coord;
        m_trans.position = cell.transform.position;
    }

    private void leaveCell()
    {
        if (m_cell != null)
        {
            m_cell.RemoveActor(this);
            m_cell = null;
        }
        m_prevCoord = m_coord;
        m_coord = MapCoord.Invalid;
    }

    /// <summary>
    /// An actor on a cell is an active child of its map. One carried off the map is an inactive
    /// child of the actor carrying it, so it goes where its carrier goes.
    /// </summary>
    private void updateHierarchy()
    {
        if (m_cell != null)
        {
            if (m_trans.parent != m_map.transform)
            {
                m_trans.SetParent(m_map.transform, true);
            }
            gameObject.SetActive(true);
        }
        else if (m_inventoryLocation.Inventory != null)
        {
            Actor carrier = m_inventoryLocation.Inventory.Owner;
            if (m_trans.parent != carrier.Trans)
            {
                m_trans.SetParent(carrier.Trans, false);
            }
            m_trans.localPosition = Vector3.zero;
            gameObject.SetActive(false);
        }
    }
    #endregion

    #region inventories
    /// <summary>
    /// Gives the actor an empty inventory collection; false when it already has one.
    /// </summary>
    public bool AddInventoryCollection()
    {
        if (m_inventories != null)
        {
            Debug.LogError("Actor " + this + " already has an inventory collection");
            return false;
        }
        m_inventories = new InventoryCollection(this);
        return true;
    }

    public Inventory GetInventoryById(Inventory.Id id)
    {
        return (m_inventories != null) ? m_inventories.GetInventoryById(id) : null;
    }

    /// <summary>
    /// The inventory made from the prototype; with addIfMissing one is added, along with an
    /// inventory collection when the actor has none.
    /// </summary>
    public Inventory GetInventoryByPrototype(InventoryPrototype prototype, bool addIfMissing)
    {
        if (m_inventories == null)
        {
            if (!addIfMissing)
            {
                return null;
            }
            AddInventoryCollection();
        }
        return m_inventories.GetInventoryByPrototype(prototype, addIfMissing);
    }

    /// <summary>
    /// Moves the actor into the location's inventory, at its slot or, with slot -1, the first free
    /// one. A location with no inventory takes the actor out of the one it is in.
    /// </summary>
    public bool ChangeInventoryLocation(InventoryLocation invLoc)
    {
        if (invLoc.Inventory == null)
        {
            if (m_inventoryLocation.Inventory != null)
            {
                m_inventoryLocation.Inventory.Remove(this);
            }
            return true;
        }
        return invLoc.Inventory.Add(this, invLoc.Slot, false) == this;
    }

    /// <summary>
    /// Only an Inventory sets this, as it takes the actor in or lets it go.
    /// </summary>
    internal void SetInventoryLocation(InventoryLocation invLoc)
    {
        m_inventoryLocation = invLoc;
        updateHierarchy();
    }

    public virtual void OnAddedToInventory(InventoryLocation invLoc)
    {
    }

    public virtual void OnRemovedFromInventory(InventoryLocation prevInvLoc)
    {
    }

    /// <summary>
    /// Told when an actor in one of this actor's inventories was added, removed, equipped or
    /// unequipped.
    /// </summary>
    public virtual void OnInventoryChanged(Actor changedActor, InventoryChange context)
    {
    }

    /// <summary>
    /// The outermost actor whose inventories hold this one, through every level; the actor itself
    /// when it is in no inventory.
    /// </summary>
    public Actor GetUltimateContainer()
    {
        Actor container = this;
        while (container.m_inventoryLocation.Inventory != null)
        {
            container = container.m_inventoryLocation.Inventory.Owner;
        }
        return container;
    }

    /// <summary>
    /// The outermost actor whose inventories hold this one; null when it is in no inventory.
    /// </summary>
    public Actor GetUltimateOwner()
    {
        Actor container = GetUltimateContainer();
        return (container != this) ? container : null;
    }

    /// <summary>
    /// The nearest player among the actors whose inventories hold this one, or null.
    /// </summary>
    public Player GetOwnerPlayer()
    {
        Actor container = this;
        while (container.m_inventoryLocation.Inventory != null)
        {
            container = container.m_inventoryLocation.Inventory.Owner;
            Player player = container as Player;
            if (player != null)
            {
                return player;
            }
        }
        return null;
    }
    #endregion

    #region archive
    /// <summary>
    /// Layout: id, status, saved properties, then whether inventories follow and the inventories
    /// with the actors in them. On read the actor takes the stored id (or, under
    /// Archive.Flag.AssignNewActorIds, a fresh one) in place of the one it woke with.
    /// </summary>
    public override bool Transfer(Archive archive)
    {
        IID id = m_id;
        archive.TransferActorId(ref id);
        if (archive.IsRead() && id != m_id)
        {
            ActorManager actorManager = ActorManager.Instance;
            if (actorManager != null)
            {
                actorManager.RemoveActor(this);
            }
            m_id = id;
            if (actorManager != null && !actorManager.AddActor(this))
            {
                return false;
            }
        }

        int status = (int)m_status;
        archive.TransferInt(ref status);
        m_status = (Status)status;

        if (!Properties.Transfer(archive, false))
        {
            Debug.LogError("Unable to transfer properties of actor " + this);
            return false;
        }

        bool hasInventories = m_inventories != null;
        archive.TransferBool(ref hasInventories);
        if (hasInventories)
        {
            if (m_inventories == null)
            {
                AddInventoryCollection();
            }
            if (!m_inventories.Transfer(archive))
            {
                Debug.LogError("Unable to transfer inventories of actor " + this);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Writes the actor's prefab key and state, or reads them into a new actor instanced from
    /// that prefab, with the prefab's initial values, which is made ready once loaded. A failed read destroys the new actor and
    /// leaves actor null. Argument order as its callers use it.
    /// </summary>
    public static bool TransferToFromArchive(ref Actor actor, Archive archive)
    {
        string prefabKey = (actor != null) ? actor.PrefabKey : null;
        if (!archive.TransferPrefabKey(ref prefabKey))
        {
            return false;
        }
        if (prefabKey == null)
        {
            Debug.LogError("Actor has no prefab key to archive " + actor);
            return false;
        }
        if (archive.IsWrite())
        {
            return actor.Transfer(archive);
        }

        Actor prefab = ArchiveComponentStore.Instance.GetPrefabComponentByKey(prefabKey) as Actor;
        if (prefab == null)
        {
            Debug.LogError("Prefab key does not name an actor " + prefabKey);
            return false;
        }
        Actor loaded = Object.Instantiate(prefab);
        loaded.initialize(prefab, null);
        loaded.OnCreate();
        loaded.SendMessage("OnActorCreated", loaded, SendMessageOptions.DontRequireReceiver);
        bool success = false;
        try
        {
            success = loaded.Transfer(archive);
        }
        finally
        {
            // Also when the archive ends early and throws: a half-loaded actor is never left behind.
            if (!success)
            {
                loaded.Destroy();
            }
        }
        if (!success)
        {
            Debug.LogError("Unable to load actor " + loaded);
            actor = null;
            return false;
        }
        actor = loaded;
        actor.OnReady(true);
        return true;
    }
    #endregion
}
