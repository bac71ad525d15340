using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The root of the UI of the map in play: it owns the UI systems that live as long as that map.
/// The player's panels are children of the dual window, made after it so they can dock in it; a
/// system whose prefab is not given is not made.
/// </summary>
public class GameLogicUI : MonoBehaviour
{
    /// <summary>
    /// A texture a portrait is rendered into, and the material that shows it.
    /// </summary>
    public class PortraitRenderData
    {
        public Material Material;
        public RenderTexture RenderTexture;
    }

    /// <summary>
    /// Quest listings made from QuestListingPrefab, reused.
    /// </summary>
    public class ListingPool
    {
        private GameLogicUI m_owner;

        public ListingPool(GameLogicUI owner)
        {
            m_owner = owner;
        }

        public QuestListing New()
        {
            return GameObjectPools.Instance.NewObject(m_owner.QuestListingPrefab);
        }

        public void Free(QuestListing listing)
        {
            GameObjectPools.Instance.FreeObject(listing, true);
        }
    }

    public FloatyManager FloatyManagerPrefab;
    public ContextMenuManager ContextMenuManagerPrefab;
    public ShortcutUI ShortcutUIPrefab;
    public DualWindowUI DualWindowUIPrefab;
    public BackpackUI BackpackUIPrefab;
    public AvatarUI AvatarUIPrefab;
    public SpellbookUI SpellbookUIPrefab;
    public StackSplitUI StackSplitUIPrefab;
    public AttributesUI AttributesUIPrefab;
    public SpellTreeUI SpellTreeUIPrefab;
    public SpellUpgradeUI SpellUpgradeUIPrefab;
    public EnchantmentShrineUI EnchantmentShrineUIPrefab;
    public QuestListing QuestListingPrefab;

    private Stack<PortraitRenderData> m_freePortraitRenderData = new Stack<PortraitRenderData>();

    /// <summary>
    /// The current map's UI, or null between maps.
    /// </summary>
    public static GameLogicUI Instance { get; private set; }

    public FloatyManager FloatyManager { get; private set; }
    public ContextMenuManager ContextMenuManager { get; private set; }
    public ShortcutUI ShortcutUI { get; private set; }
    public DualWindowUI DualWindowUI { get; private set; }
    public BackpackUI BackpackUI { get; private set; }
    public AvatarUI AvatarUI { get; private set; }
    public SpellbookUI SpellbookUI { get; private set; }
    public StackSplitUI StackSplitUI { get; private set; }
    public AttributesUI AttributesUI { get; private set; }
    public SpellTreeUI SpellTreeUI { get; private set; }
    public SpellUpgradeUI SpellUpgradeUI { get; private set; }
    public EnchantmentShrineUI EnchantmentShrineUI { get; private set; }
    public ListingPool QuestListingPool { get; private set; }

    void Awake()
    {
        Instance = this;
        FloatyManager = PrefabSystem.InstanceSystem(FloatyManagerPrefab, gameObject);
        ContextMenuManager = instance(ContextMenuManagerPrefab, gameObject);
        ShortcutUI = instance(ShortcutUIPrefab, gameObject);
        DualWindowUI = instance(DualWindowUIPrefab, gameObject);
        if (DualWindowUI != null)
        {
            BackpackUI = instance(BackpackUIPrefab, DualWindowUI.gameObject);
            AvatarUI = instance(AvatarUIPrefab, DualWindowUI.gameObject);
            EnchantmentShrineUI = instance(EnchantmentShrineUIPrefab, DualWindowUI.gameObject);
        }
        SpellbookUI = instance(SpellbookUIPrefab, gameObject);
        StackSplitUI = instance(StackSplitUIPrefab, gameObject);
        AttributesUI = instance(AttributesUIPrefab, gameObject);
        SpellTreeUI = instance(SpellTreeUIPrefab, gameObject);
        SpellUpgradeUI = instance(SpellUpgradeUIPrefab, gameObject);
        QuestListingPool = new ListingPool(this);
    }

    /// <summary>
    /// A freed portrait texture and material when there is one, else new ones.
    /// </summary>
    public PortraitRenderData NewPortraitRenderData()
    {
        if (m_freePortraitRenderData.Count > 0)
        {
            return m_freePortraitRenderData.Pop();
        }
        PortraitRenderData data = new PortraitRenderData();
        data.Material = new Material();
        data.RenderTexture = new RenderTexture();
        return data;
    }

    public void FreePortraitRenderData(PortraitRenderData data)
    {
        m_freePortraitRenderData.Push(data);
    }

    private static T instance<T>(T prefab, GameObject parent) where T : MonoBehaviour
    {
        return (prefab != null) ? PrefabSystem.InstanceSystem(prefab, parent) : null;
    }
}
