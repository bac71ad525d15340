using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The root of the UI of the map in play: it owns the UI systems that live as long as that map.
/// The player's panels are children of the dual window, made after it so they can dock in it; a
/// system whose prefab is not given is not made.
/// </summary>
public class GameLogicUI : MonoBehaviour
{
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
        }
        SpellbookUI = instance(SpellbookUIPrefab, gameObject);
        StackSplitUI = instance(StackSplitUIPrefab, gameObject);
        AttributesUI = instance(AttributesUIPrefab, gameObject);
        SpellTreeUI = instance(SpellTreeUIPrefab, gameObject);
        SpellUpgradeUI = instance(SpellUpgradeUIPrefab, gameObject);
    }

    private static T instance<T>(T prefab, GameObject parent) where T : MonoBehaviour
    {
        return (prefab != null) ? PrefabSystem.InstanceSystem(prefab, parent) : null;
    }
}
