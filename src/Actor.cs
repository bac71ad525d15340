using System.Collections.Generic;
using System.IO;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Anything that stands on a map or in an inventory: the player, enemies, items. An actor is
/// instanced from a prefab (its ParentPrefab), gets an id that is unique for the whole game from
/// the ActorManager, and may stand on one cell of a map and sit in one inventory slot at a time.
/// </summary>
public partial class Actor : PropertyKeyComponent, IPropertyOwner, IPropertyListener, IAnimatable, IFadable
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
        /// <summary>
        /// The actor is a hallucination, seen only by those who hallucinate.
        /// </summary>
        Hallucination = 1 << 7,
    }

    /// <summary>
    /// Who plans first in a turn: lower values first.
    /// </summary>
    public enum Priority
    {
        Player,
        Followers,
        Normal,
    }

    [System.Flags]
    public enum OrientToFlag
    {
        None = 0,
        IgnoreVertical = 1 << 0,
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

    public enum Gender
    {
        None,
        Male,
        Female,
    }

    /// <summary>
    /// What makes the actor reveal the cells around it: nothing, or its own sight.
    /// </summary>
    public enum RevealTrigger
    {
        None,
        Intrinsic,
    }

    /// <summary>
    /// At or below this fraction of maximum health an actor has low health.
    /// </summary>
    private const float kLowHealthFraction = 0.25f;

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

    /// <summary>
    /// The actor's side; actors of different teams are hostile.
    /// </summary>
    public Team TeamPrefab;

    /// <summary>
    /// Cells this many tiles around the actor, in its sight, are revealed when it stands on a
    /// map; 0 reveals nothing.
    /// </summary>
    public int RevealRadiusInTiles;

    /// <summary>
    /// The chance, in percent, that the actor notices hidden things around it each time it looks.
    /// </summary>
    public int DetectHiddenPercent;

    /// <summary>
    /// Modifiers that never take hold on the actor.
    /// </summary>
    public List<ModifierPrototype> ModifierImmunities = new List<ModifierPrototype>();

    /// <summary>
    /// The actor's centre, from its position.
    /// </summary>
    public Vector3 CenterOfGravity = new Vector3(0f, 0.5f, 0f);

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
    private AI m_ai;
    private Locomotor m_locomotor;
    private Trigger m_trigger;
    private Usable m_usable;
    private ModifierCollection m_modifiers;
    private int m_actionPoints;
    private Priority m_actionPriority = Priority.Normal;
    private Map.Direction m_orientation;
    private Anim.Id m_lastAnimation = Anim.Id.Invalid;
    private Anim.Id m_pendingAnimation = Anim.Id.Invalid;
    private List<IAnimationListener> m_animationListeners = new List<IAnimationListener>();
    private Quality m_qualityPrefab;
    private Facing m_facing;
    private float m_drawableScale = 1f;
    private float m_alpha = 1f;
    private RevealTrigger m_revealTrigger = RevealTrigger.Intrinsic;
    private int m_revealRadiusOverride = -1;
    private int m_lastActionTurn = int.MinValue;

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
        m_ai = GetComponent<AI>();
        m_actionPoints = 1;
        m_locomotor = GetComponent<Locomotor>();
        m_trigger = GetComponent<Trigger>();
        m_usable = GetComponent<Usable>();
        Properties = newPropertyCollection();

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

    /// <summary>
    /// The kind of property collection this kind of actor keeps.
    /// </summary>
    protected virtual PropertyCollection newPropertyCollection()
    {
        return new ActorPropertyCollection(this);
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
    /// Runs once the actor is created and placed, or loaded with everything it carries; its AI is
    /// told.
    /// </summary>
    public virtual void OnReady(bool wasLoadedFromArchive)
    {
        if (m_ai != null)
        {
            m_ai.OnActorReady(this);
        }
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
    /// values, rank (for a fighter on a map, the map's level rank when the spec gives none),
    /// generation, colour override and quality, then runs OnCreate, fills a fighter's health and
    /// sends OnActorCreated to its components. The caller places it and makes it ready. Null,
    /// with an error, for a spec with no prefab.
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
        actor.setMap(map);
        actor.initialize(spec.Prefab, rand);
        int rank = (spec.Rank == 0 && gridMap != null && actor.Combat != null) ? gridMap.Level.Rank : spec.Rank;
        if (rank > 0)
        {
            actor.Properties.SetInt(Property.RankBase, rank);
        }
        if (spec.Generation > 0)
        {
            actor.Properties.SetInt(Property.Generation, spec.Generation);
        }
        actor.applyColorOverride(spec);
        if (spec.QualityPrefab != null)
        {
            actor.ChangeQuality(spec.QualityPrefab, true);
        }
        if (spec.RevealRadiusInTilesOverride > 0)
        {
            actor.m_revealRadiusOverride = spec.RevealRadiusInTilesOverride;
        }

        actor.OnCreate();
        // A fighter starts at full health unless its initial values give it one.
        if (actor.m_combat != null && !actor.Properties.HasProperty(Property.Health))
        {
            actor.Properties.SetFloat(Property.Health, actor.Properties.GetFloat(Property.HealthMax));
        }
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
    /// destroyed, it leaves its inventory slot and its cell, and its id no longer finds it; a
    /// hallucination tells that it vanishes. The object itself goes at the end of the frame.
    /// </summary>
    public virtual void Destroy()
    {
        if (IsHallucination())
        {
            Debug.Log(TranslateDisplayName() + " hallucination vanishes");
        }
        orphanFloaties();
        if (m_inventories != null)
        {
            m_inventories.DestroyContents();
        }
        ChangeInventoryLocation(InventoryLocation.Invalid);
        leaveCell();
        setMap(null);

        ActorManager actorManager = ActorManager.Instance;
        if (actorManager != null)
        {
            actorManager.RemoveActor(this);
        }
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// Marks the actor dead and not saved, tells its AI, takes it out of its inventory slot and
    /// destroys it when isDestroyedOnDie says so.
    /// </summary>
    public virtual void OnDie(Actor killer)
    {
        SetStatus(Status.Dead, true);
        Saved = false;
        if (m_ai != null)
        {
            m_ai.OnDie();
        }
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

    /// <summary>
    /// AttackMultiplier, times the damage multiplier of a combat quality.
    /// </summary>
    public float GetAttackMultiplier()
    {
        CombatQuality quality = m_qualityPrefab as CombatQuality;
        return (quality != null) ? AttackMultiplier * quality.DamageMultiplier : AttackMultiplier;
    }

    public float GetDefenseMultiplier()
    {
        return DefenseMultiplier;
    }

    /// <summary>
    /// The quality the actor was made with; null for none.
    /// </summary>
    public Quality QualityPrefab { get { return m_qualityPrefab; } }

    /// <summary>
    /// Gives the actor the quality. Whether affixes come with it is up to the kind of actor.
    /// </summary>
    public virtual void ChangeQuality(Quality qualityPrefab, bool selectAffixes)
    {
        m_qualityPrefab = qualityPrefab;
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

    /// <summary>
    /// The actor is no longer dead; with heal its health is back to its maximum.
    /// </summary>
    public void Resurrect(bool heal)
    {
        SetStatus(Status.Dead, false);
        if (heal)
        {
            Properties.SetFloat(Property.Health, Properties.GetFloat(Property.HealthMax));
        }
    }

    /// <summary>
    /// Under the ghost form modifier: about at 1 health after dying, but not alive.
    /// </summary>
    public bool IsGhost
    {
        get
        {
            if (m_modifiers == null)
            {
                return false;
            }
            ModifierPrototype ghostForm = CombatManager.Instance.GhostFormModPrototype;
            if (ghostForm != null)
            {
                foreach (Modifier modifier in m_modifiers.Modifiers)
                {
                    if (modifier.Prototype == ghostForm)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public bool IsLowHealth()
    {
        float healthMax = Properties.GetFloat(Property.HealthMax);
        return healthMax > 0f && Properties.GetFloat(Property.Health) <= healthMax * kLowHealthFraction;
    }

    /// <summary>
    /// On the player's team, itself or through whoever holds it (a follower, a carried item).
    /// </summary>
    public bool IsPlayerAlly()
    {
        Player player = Player.GetPlayer(Player.Index.One);
        Team team = GetUltimateContainer().TeamPrefab;
        return player != null && team != null && team == player.TeamPrefab;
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
    /// On a map cell, or in an area of a town; towns have no areas yet, so on a map cell.
    /// </summary>
    public bool IsInWorldOrArea()
    {
        return IsInWorld();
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
        setMap(newMap);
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

    /// <summary>
    /// Moves the actor straight to the cell at coord on its map, through none between.
    /// </summary>
    public void TeleportTo(MapCoord coord)
    {
        ChangeLocation(coord, ChangeLocationFlag.None);
    }

    /// <summary>
    /// Whether skills may push or pull the actor: not while its movement is restricted.
    /// </summary>
    public virtual bool IsForcedMovementAllowed()
    {
        return Properties.GetInt(Property.MovementRestricted) <= 0;
    }

    /// <summary>
    /// On the map at full alpha, on a revealed cell or shown in full whatever the cell.
    /// </summary>
    public bool IsFullyVisible()
    {
        return IsInWorld() && m_alpha >= 1f && (m_cell.CurrentRevealState == Cell.RevealState.Revealed || TestStatus(Status.VisibilityFullWhenActive));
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
        RefreshReveal();
    }

    private void setMap(MapBase map)
    {
        if (m_map != null)
        {
            m_map.Actors.Remove(this);
        }
        m_map = map;
        if (map != null)
        {
            map.Actors.Add(this);
        }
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
    /// An actor on a cell is an active child of its map. One carried off the map is a child of the
    /// actor carrying it, so it goes where its carrier goes, and inactive unless a grid shows its
    /// inventory.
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
            gameObject.SetActive(m_inventoryLocation.Inventory.IsBoundToGrid);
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
        InventoryLocation prevInvLoc = m_inventoryLocation;
        m_inventoryLocation = invLoc;
        updateHierarchy();
        InventoryGrid.OnActorMoved(this, prevInvLoc);
    }

    public virtual void OnAddedToInventory(InventoryLocation invLoc)
    {
    }

    public virtual void OnRemovedFromInventory(InventoryLocation prevInvLoc)
    {
    }

    /// <summary>
    /// Told when an actor in one of this actor's inventories was added, removed, equipped or
    /// unequipped. The enchantment shrine's page, when it shows this actor, is brought up to date.
    /// </summary>
    public virtual void OnInventoryChanged(Actor changedActor, InventoryChange context)
    {
        EnchantmentShrineUI shrineUI = (GameLogicUI.Instance != null) ? GameLogicUI.Instance.EnchantmentShrineUI : null;
        if (shrineUI != null)
        {
            shrineUI.MonitorSubjectInventoryChanges(this, changedActor);
        }
    }

    /// <summary>
    /// Whether the actor picks up auto-pickup items on the cells around it; a plain actor doesn't.
    /// </summary>
    public virtual bool CanAutoPickupNearby()
    {
        return false;
    }

    /// <summary>
    /// Told when the actor's pickup animation has played.
    /// </summary>
    public virtual void OnPickupAnimationComplete()
    {
    }

    /// <summary>
    /// Makes each item of the table, at the rank (0 or less for the item's own), and puts it in
    /// the first free slot of the actor's inventories that takes it; each one a player gets counts
    /// as picked up. An item with no room is destroyed.
    /// </summary>
    public void GiveLoot(LootTable lootTable, int rank, LootEval.Option options)
    {
        if (m_inventories == null)
        {
            Debug.LogError("Actor " + this + " has no inventories to give loot " + lootTable + " to");
            return;
        }
        foreach (Actor itemPrefab in lootTable.ItemPrefabs)
        {
            ActorSpec spec = new ActorSpec(itemPrefab);
            spec.Rand = Random;
            spec.Rank = rank;
            Actor item = Create(spec, null);
            if (item == null)
            {
                continue;
            }
            item.OnReady(false);
            InventoryLocation invLoc = m_inventories.FindPickupLocation(item, Inventory.FindLocationOption.None, InventoryLocation.Invalid);
            if (!invLoc.IsValid() || !item.ChangeInventoryLocation(invLoc))
            {
                Debug.LogError("No room in " + this + " for loot " + item);
                item.Destroy();
            }
            else if (this is Player)
            {
                GameStats.Instance.ItemsPickedUp++;
            }
        }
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
    /// Layout: id, status, quality, saved properties, then whether inventories follow and the
    /// inventories with the actors in them, then whether modifiers follow and the modifiers, then
    /// the AI's data. On read the actor takes the stored id (or, under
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

        if (!archive.TransferPrefabReference(ref m_qualityPrefab, true))
        {
            return false;
        }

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
        return transferModifiers(archive) && (m_ai == null || m_ai.Transfer(archive));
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

    #region turns
    public AI AI { get { return m_ai; } }

    /// <summary>
    /// The commands queued for the actor; null for an actor no one commands.
    /// </summary>
    public virtual CommandStack CommandStack { get { return null; } }

    public Locomotor Locomotor { get { return m_locomotor; } }

    public Trigger Trigger { get { return m_trigger; } }

    public Usable Usable { get { return m_usable; } }

    public int ActionPointsRemaining { get { return m_actionPoints; } }

    public Priority ActionPriority { get { return m_actionPriority; } }

    /// <summary>
    /// The turn the actor last paid for an action in; int.MinValue before any.
    /// </summary>
    public int LastActionTurn { get { return m_lastActionTurn; } }

    public void ChangeActionPriority(Priority priority)
    {
        m_actionPriority = priority;
    }

    public void ActionPointsDecrement()
    {
        if (m_actionPoints > 0)
        {
            m_actionPoints--;
        }
        m_lastActionTurn = ActionManager.Instance.CurrentTurn;
    }

    /// <summary>
    /// An actor has one action point a turn; it gets it back when the turn ends.
    /// </summary>
    internal void RestoreActionPoints()
    {
        m_actionPoints = 1;
    }

    /// <summary>
    /// A new turn lets the actor's modifiers take their turn; then the actor looks for hidden
    /// things around it, counts down its lifetime and lets its AI take its turn.
    /// </summary>
    public NewTurnResult OnNewTurn(int turnNumber)
    {
        if (m_modifiers != null && m_modifiers.OnNewTurn(turnNumber) == ModifierCollection.NewTurnResult.Invalid)
        {
            return NewTurnResult.Invalid;
        }
        DetectHidden();
        return onNewTurnLifetimeAndAI(turnNumber);
    }

    /// <summary>
    /// The actor's action for this turn; null when it has no point left, is dead or has nothing
    /// to do. A ghost, not alive yet not dead, takes its turn.
    /// </summary>
    public TurnAction GenerateAction()
    {
        return (m_actionPoints > 0 && !TestStatus(Status.Dead)) ? doGenerateAction() : null;
    }

    /// <summary>
    /// A queued command first, else what the AI picks.
    /// </summary>
    public virtual TurnAction doGenerateAction()
    {
        TurnAction action = (CommandStack != null) ? CommandStack.GenerateAction() : null;
        if (action == null && m_ai != null)
        {
            action = m_ai.GenerateAction();
        }
        return action;
    }

    public void CancelActions(ActionManager.CancelFlag flags)
    {
        ActionManager actionManager = ActionManager.Instance;
        if (actionManager != null)
        {
            actionManager.CancelActions(this, flags);
        }
    }

    public void SkillCostNotMet(Skill skill, SkillCost.RequirementResult result)
    {
        Debug.Log(this + " cannot pay for " + skill + ": " + result);
    }
    #endregion

    #region combat
    /// <summary>
    /// Health goes to 0, the actions of the actor are cancelled, its modifiers hear of its death
    /// and OnDie runs.
    /// </summary>
    public void Kill(Actor killer, Combat.ChangeHealthFlags flags)
    {
        if (!IsAlive())
        {
            return;
        }
        Properties.SetFloat(Property.Health, 0f);
        CancelActions(ActionManager.CancelFlag.None);
        if (m_modifiers != null)
        {
            m_modifiers.OnDie(killer);
        }
        OnDie(killer);
        reportDeath(killer);
    }

    public ModifierCollection GetModifiers(bool createIfMissing = false)
    {
        if (m_modifiers == null && createIfMissing)
        {
            m_modifiers = new ModifierCollection();
            m_modifiers.SetOwner(this);
        }
        return m_modifiers;
    }

    /// <summary>
    /// Adds a modifier from the source for that many turns; null when it can't take hold.
    /// </summary>
    public Modifier AddModifier(ModifierPrototype prototype, Actor source, int durationInTurns)
    {
        return GetModifiers(true).AddModifier(prototype, source, durationInTurns);
    }

    public bool HasModifierImmunity(ModifierPrototype prototype)
    {
        return ModifierImmunities != null && ModifierImmunities.Contains(prototype);
    }

    public bool IsHallucination()
    {
        return TestStatus(Status.Hallucination);
    }

    /// <summary>
    /// The actor is under a hallucinate modifier and sees hallucinations.
    /// </summary>
    public bool IsHallucinating()
    {
        return hasModifier<HallucinateModifier>();
    }

    /// <summary>
    /// Under an invisible modifier.
    /// </summary>
    public bool IsInvisible()
    {
        return hasModifier<InvisibleModifier>();
    }

    /// <summary>
    /// Under a silence modifier.
    /// </summary>
    public bool IsSilenced()
    {
        return hasModifier<SilenceModifier>();
    }

    /// <summary>
    /// One of the actor's modifiers is a T.
    /// </summary>
    private bool hasModifier<T>() where T : Modifier
    {
        if (m_modifiers != null)
        {
            foreach (Modifier modifier in m_modifiers.Modifiers)
            {
                if (modifier is T)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsSpecialQuality()
    {
        return m_qualityPrefab != null && m_qualityPrefab.IsSpecial;
    }

    public bool IsImmuneToSkill(SkillPrototype prototype)
    {
        return m_combat != null && m_combat.SkillImmunities.Contains(prototype);
    }

    public bool IsTargetableBySkills
    {
        get { return Properties.GetInt(Property.SkillTargetRestricted) <= 0; }
    }

    /// <summary>
    /// Actors of two different teams are hostile; an actor of no team is hostile to none. With
    /// useOwnerTeam, each side's team is its ultimate owner's (a carried item's, a follower's).
    /// </summary>
    public bool IsHostileTo(Actor other, bool useOwnerTeam)
    {
        if (other == null)
        {
            return false;
        }
        Actor self = useOwnerTeam ? (GetUltimateOwner() ?? this) : this;
        Actor them = useOwnerTeam ? (other.GetUltimateOwner() ?? other) : other;
        Team team = self.TeamPrefab;
        Team otherTeam = them.TeamPrefab;
        return team != null && otherTeam != null && team != otherTeam;
    }

    public void GetDamageImmunity(List<DamageType> damageTypes)
    {
        if (m_combat != null)
        {
            damageTypes.AddRange(m_combat.DamageImmunities);
        }
    }

    public void GetDamageResistance(List<DamageType> damageTypes)
    {
        if (m_combat != null)
        {
            damageTypes.AddRange(m_combat.DamageResistances);
        }
    }

    public void GetDamageWeakness(List<DamageType> damageTypes)
    {
        if (m_combat != null)
        {
            damageTypes.AddRange(m_combat.DamageWeaknesses);
        }
    }

    public void GetSkillImmunity(List<SkillPrototype> skills, bool clearFirst)
    {
        if (clearFirst)
        {
            skills.Clear();
        }
        if (m_combat != null)
        {
            skills.AddRange(m_combat.SkillImmunities);
        }
    }
    #endregion

    #region sight and facing
    public bool ClearLineOfSightTo(MapCoord coord)
    {
        Map map = Map;
        return map != null && IsInWorld() && map.ClearLineOfSightTo(m_coord, coord, false);
    }

    /// <summary>
    /// Reveals the floor and walls around the actor, in its sight, as far as its reveal radius. A
    /// cell is in sight when the line from it to the actor is clear, the line a monster there sees
    /// the actor by.
    /// </summary>
    public void RefreshReveal()
    {
        Map map = Map;
        int radius = (m_revealRadiusOverride >= 0) ? m_revealRadiusOverride : RevealRadiusInTiles;
        if (map == null || m_cell == null || radius <= 0 || m_revealTrigger != RevealTrigger.Intrinsic || TestStatus(Status.DisableRevealing))
        {
            return;
        }
        for (int y = m_coord.Y - radius; y <= m_coord.Y + radius; ++y)
        {
            for (int x = m_coord.X - radius; x <= m_coord.X + radius; ++x)
            {
                Cell cell = map.GetCell(x, y);
                if (cell != null && map.ClearLineOfSightTo(cell.Coord, m_coord, true))
                {
                    cell.Reveal();
                }
            }
        }
    }

    /// <summary>
    /// Sets what makes the actor reveal cells, with the radius it reveals (-1 for its
    /// RevealRadiusInTiles), and reveals at once.
    /// </summary>
    public void ChangeRevealTrigger(RevealTrigger trigger, int radiusInTiles)
    {
        m_revealTrigger = trigger;
        m_revealRadiusOverride = radiusInTiles;
        RefreshReveal();
    }

    /// <summary>
    /// Looks for hidden things around the actor; true when it uncovered some. A plain actor
    /// doesn't look.
    /// </summary>
    public virtual bool DetectHidden()
    {
        return false;
    }

    /// <summary>
    /// Whether the actor notices hidden things this time, at its DetectHiddenPercent.
    /// </summary>
    public bool RollDetectHidden()
    {
        return Random.Next(100) < DetectHiddenPercent;
    }

    public void OrientTo(MapCoord coord, OrientToFlag flags = OrientToFlag.None)
    {
        if (m_cell != null && coord != MapCoord.Invalid && coord != m_coord)
        {
            MapCoord delta = coord - m_coord;
            m_orientation = Map.CoordDeltaToDirection(new MapCoord(System.Math.Sign(delta.X), System.Math.Sign(delta.Y)));
        }
    }

    public void OrientTo(CombatTarget target, OrientToFlag flags)
    {
        OrientTo(target.TargetCoord, flags);
    }

    public Vector3 CenterOfGravityLocal()
    {
        return CenterOfGravity;
    }

    public Vector3 CenterOfGravityWorld()
    {
        return m_trans.position + CenterOfGravity;
    }
    #endregion

    #region drawing
    /// <summary>
    /// The parts the actor is drawn with; null for an actor without.
    /// </summary>
    public virtual Wardrobe Wardrobe { get { return null; } }

    public TileLight TileLight { get { return GetComponent<TileLight>(); } }

    /// <summary>
    /// Shows on the wardrobe the effects of the inventory's equipped weapons, and takes away those
    /// of weapons whose wardrobe is disabled.
    /// </summary>
    public void RefreshWardrobe(Inventory.Id inventoryId)
    {
        Wardrobe wardrobe = Wardrobe;
        Inventory inventory = GetInventoryById(inventoryId);
        if (wardrobe == null || inventory == null)
        {
            return;
        }
        foreach (Actor actor in inventory.EnumerateActors(Inventory.EnumerateOption.EquippedActors))
        {
            Weapon weapon = actor as Weapon;
            if (weapon == null || weapon.WardrobeEffectPrefab == null)
            {
                continue;
            }
            if (weapon.TestStatus(Status.WardrobeDisabled))
            {
                wardrobe.HideEffect(weapon.Id, weapon.WardrobeEffectPrefab);
            }
            else
            {
                wardrobe.ShowEffect(weapon.Id, weapon.WardrobeEffectPrefab, Color.white);
            }
        }
    }

    /// <summary>
    /// The side the drawing looks towards; East is as drawn, West mirrored.
    /// </summary>
    public Facing CurrentFacing { get { return m_facing; } }

    public void ChangeFacing(Facing facing)
    {
        m_facing = facing;
        applyDrawableScale();
    }

    /// <summary>
    /// The size the actor is drawn at, 1 for as drawn.
    /// </summary>
    public void DrawableSetScale(float scale)
    {
        m_drawableScale = scale;
        applyDrawableScale();
    }

    private void applyDrawableScale()
    {
        float x = (m_facing == Facing.West) ? -m_drawableScale : m_drawableScale;
        m_trans.localScale = new Vector3(x, m_drawableScale, m_drawableScale);
    }

    public void FadableSetAlpha(float alpha)
    {
        m_alpha = alpha;
    }

    public float FadableGetAlpha()
    {
        return m_alpha;
    }

    /// <summary>
    /// Shows the text over the actor as its line. Blocking, it stays until any input and then the
    /// callback is told; otherwise the callback is told at once.
    /// </summary>
    public void SpeakNotLocalized(string text, bool blocking = false, DialogManager.DismissDialogCallback onDismiss = null, object userParam = null)
    {
        Debug.Log(TranslateDisplayName() + ": " + text);
        if (blocking)
        {
            Dialog.Settings dismissal = new Dialog.Settings();
            dismissal.DismissCallback = onDismiss;
            dismissal.DismissParam = userParam;
            InputManager.Instance.WaitForAnyInput(onSpeechInput, dismissal, InputManager.WaitTrigger.Release);
        }
        else if (onDismiss != null)
        {
            onDismiss(userParam);
        }
    }

    private static void onSpeechInput(InputEvent inputEvent, object param)
    {
        Dialog.Settings dismissal = (Dialog.Settings)param;
        if (dismissal.DismissCallback != null)
        {
            dismissal.DismissCallback(dismissal.DismissParam);
        }
    }
    #endregion

    #region animation
    /// <summary>
    /// The animation played last; Invalid before any.
    /// </summary>
    public Anim.Id LastAnimationPlayed { get { return m_lastAnimation; } }

    /// <summary>
    /// Plays the animation and returns its id, or Invalid when the actor's animations are locked or
    /// frozen, or its skeleton lacks the animation. An actor with a skeleton plays it there (see
    /// SpineController). Without one there is no animation to watch, so its events (Contact, End,
    /// Complete) reach the listeners on the next frame, in that order.
    /// </summary>
    public Anim.Id PlayAnimation(Anim.Id animId, float startTime = 0f, float speed = 1f)
    {
        if (animId == Anim.Id.Invalid || m_animationsFrozen || Properties.GetInt(Property.AnimationsLocked) > 0)
        {
            return Anim.Id.Invalid;
        }
        SpineController spine = GetComponentInChildren<SpineController>();
        if (spine != null && !spine.Play(animId, startTime, speed))
        {
            return Anim.Id.Invalid;
        }
        m_lastAnimation = animId;
        if (spine == null)
        {
            m_pendingAnimation = animId;
        }
        return animId;
    }

    public bool RegisterAnimationListener(IAnimationListener listener)
    {
        if (listener == null || m_animationListeners.Contains(listener))
        {
            return false;
        }
        m_animationListeners.Add(listener);
        return true;
    }

    public bool UnregisterAnimationListener(IAnimationListener listener)
    {
        return m_animationListeners.Remove(listener);
    }

    public virtual void OnAnimationEvent(Anim.Id animId, Anim.Event animEvent)
    {
    }

    void Update()
    {
        if (m_pendingAnimation == Anim.Id.Invalid || m_animationsFrozen)
        {
            return;
        }
        Anim.Id animId = m_pendingAnimation;
        m_pendingAnimation = Anim.Id.Invalid;
        raiseAnimationEvent(animId, Anim.Event.Contact);
        raiseAnimationEvent(animId, Anim.Event.End);
        raiseAnimationEvent(animId, Anim.Event.Complete);
    }

    private void raiseAnimationEvent(Anim.Id animId, Anim.Event animEvent)
    {
        OnAnimationEvent(animId, animEvent);
        foreach (IAnimationListener listener in m_animationListeners.ToArray())
        {
            if (m_animationListeners.Contains(listener))
            {
                listener.AnimationListenerOnEvent(this, animId, animEvent);
            }
        }
    }
    #endregion
}
