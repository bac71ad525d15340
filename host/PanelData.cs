// Stands in for the prefab assets of the player's panels and of the magic families: the dual window with the character panel and the backpack, the spellbook, the stack split dialog and the shortcut bar, built in code for the cave scene's UI.
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

public static class PanelData
{
    const float kSlotSpacing = 1.2f;

    /// <summary>
    /// The magic families on the combat manager, and the player's inventories the panels show
    /// besides the host's: the bag, the other equipment, the trash (emptied on entering the town),
    /// the two transfer grids and the roster of followers the inn lists.
    /// </summary>
    public static void Build(Game game, Transform prefabs)
    {
        CombatManager combat = game.CombatManagerPrefab;
        combat.FireMagicFamilyPrefab = family("Fire", prefabs);
        combat.WaterMagicFamilyPrefab = family("Water", prefabs);
        combat.ElectricMagicFamilyPrefab = family("Electric", prefabs);
        combat.EarthMagicFamilyPrefab = family("Earth", prefabs);
        combat.NatureMagicFamilyPrefab = family("Nature", prefabs);
        combat.CosmicMagicFamilyPrefab = family("Cosmic", prefabs);

        foreach (Inventory.Id id in new[] { Inventory.Id.General2, Inventory.Id.Neck, Inventory.Id.HandArmor, Inventory.Id.Head, Inventory.Id.Feet, Inventory.Id.Finger, Inventory.Id.Trash, Inventory.Id.TransferGeneral01, Inventory.Id.TransferGeneral02, Inventory.Id.FollowerRoster })
        {
            InventoryPrototype prototype = part<InventoryPrototype>("Inventory" + id, prefabs);
            prototype.PrefabId = prototype.name;
            prototype.Id = id;
            prototype.Capacity = (id == Inventory.Id.General2) ? 12 : (id == Inventory.Id.FollowerRoster) ? 3 : 1;
            prototype.IsEquipment = id >= Inventory.Id.Neck && id != Inventory.Id.FollowerRoster;
            prototype.OnPerson = prototype.IsEquipment || id == Inventory.Id.General2;
            prototype.DestroyContentsInTown = id == Inventory.Id.Trash;
            game.PlayerPrefab.InventoryPrototypes.Add(prototype);
        }
        kinds(game, prefabs);
    }

    /// <summary>
    /// The kinds of the equipment: the starting loot's weapon and armour are of the actor manager's
    /// weapon and armour classes, the hand for the weapon takes only a weapon, and the other
    /// equipment slots but the shortcut bar only armour.
    /// </summary>
    static void kinds(Game game, Transform prefabs)
    {
        ActorClass weapon = GauntletData.NewPrefab<ActorClass>("Weapon", prefabs);
        ActorClass armour = GauntletData.NewPrefab<ActorClass>("Armour", prefabs);
        game.ActorManagerPrefab.WeaponActorClassPrefab = weapon;
        game.ActorManagerPrefab.ArmorActorClassPrefab = armour;
        foreach (Actor item in game.GauntletManagerPrefab.StartingPlayerLoot.ItemPrefabs)
        {
            if (item is Equipment)
            {
                item.ActorClassPrefab = (item is Weapon) ? weapon : armour;
            }
        }
        foreach (InventoryPrototype prototype in game.PlayerPrefab.InventoryPrototypes)
        {
            if (prototype.IsEquipment && prototype.Id != Inventory.Id.Shortcut)
            {
                prototype.ActorClassPrefab = (prototype.Id == Inventory.Id.HandWeapon) ? weapon : armour;
            }
        }
    }

    /// <summary>
    /// The UI prefabs on the cave's GameLogicUI, and the combat display of its scene. The UI
    /// camera sees x from -8.9 to 8.9 and y from -5 to 5; the shortcut bar's four slots, each a
    /// button, are along the bottom; the dual window's scroll side is left, its bag side right,
    /// with the tabs above the bag. The attributes window, the spell tree and the spell upgrade
    /// window stand in front of it.
    /// </summary>
    public static void BuildUI(GameLogicUI ui, Transform prototypes)
    {
        part<CombatDisplay>("CombatDisplay", ui.transform);
        ui.ContextMenuManagerPrefab = part<ContextMenuManager>("ContextMenuManager", prototypes);
        ui.ShortcutUIPrefab = part<ShortcutUI>("ShortcutUI", prototypes);
        ui.ShortcutUIPrefab.GridShortcut = grid<ShortcutGrid, ShortcutSlot>("GridShortcut", ui.ShortcutUIPrefab.transform, 0f, -4.3f, 4, 4);
        foreach (ShortcutSlot slot in ui.ShortcutUIPrefab.GridShortcut.GetComponentsInChildren<ShortcutSlot>(true))
        {
            UIButtonEx tap = slot.gameObject.AddComponent<UIButtonEx>();
            tap.width = 1f;
            tap.height = 1f;
            tap.scriptWithMethodToInvoke = slot;
            tap.methodToInvoke = "OnTap";
        }
        ui.DualWindowUIPrefab = dualWindow(prototypes);
        ui.BackpackUIPrefab = backpack(prototypes);
        ui.AvatarUIPrefab = avatar(prototypes);
        ui.SpellbookUIPrefab = spellbook(prototypes);
        ui.StackSplitUIPrefab = stackSplit(prototypes);
        ui.AttributesUIPrefab = attributes(prototypes);
        ui.SpellTreeUIPrefab = spellTree(prototypes);
        ui.SpellUpgradeUIPrefab = spellUpgrade(prototypes);
        foreach (MonoBehaviour prefab in new MonoBehaviour[] { ui.ShortcutUIPrefab, ui.DualWindowUIPrefab, ui.BackpackUIPrefab, ui.AvatarUIPrefab, ui.SpellbookUIPrefab, ui.StackSplitUIPrefab, ui.AttributesUIPrefab, ui.SpellTreeUIPrefab, ui.SpellUpgradeUIPrefab })
        {
            prefab.gameObject.SwitchToLayer(Render.Layer.UI, true);
        }
    }

    static SpellFamily family(string name, Transform prefabs)
    {
        SpellFamily family = part<SpellFamily>(name + "Magic", prefabs);
        family.PrefabId = family.name;
        return family;
    }

    static DualWindowUI dualWindow(Transform prototypes)
    {
        DualWindowUI window = panel<DualWindowUI>("DualWindowUI", prototypes);
        window.TabStrip = part<DualWindowTabStrip>("Tabs", window.transform);
        window.TabStrip.Tabs = new List<UITab>
        {
            tab(DualWindowUI.PageId.BackpackUI, window.TabStrip.transform, 3f),
            tab(DualWindowUI.PageId.BagUI, window.TabStrip.transform, 4.5f),
            tab(DualWindowUI.PageId.SpellbookUI, window.TabStrip.transform, 6f),
        };
        window.LocSplitOk = BootScene.NewText("LocSplitOk", prototypes, "Move");
        window.LocSplitCancel = BootScene.NewText("LocSplitCancel", prototypes, "Cancel");
        return window;
    }

    static UITab tab(DualWindowUI.PageId pageId, Transform strip, float x)
    {
        UITab tab = part<UITab>("Tab" + pageId, strip, x, 4.4f);
        tab.PageId = pageId;
        tab.Image = sprite("Image", tab.transform, 0f, 0f, 1.2f, 0.8f);
        button("Button", tab.transform, 0f, 0f, tab, "OnPress");
        return tab;
    }

    /// <summary>
    /// Twelve slots of backpack or bag in four columns, a trash slot below, and the two transfer
    /// slots that the backpack lays over the tabs.
    /// </summary>
    static BackpackUI backpack(Transform prototypes)
    {
        BackpackUI backpack = panel<BackpackUI>("BackpackUI", prototypes);
        backpack.BackgroundImage = sprite("Background", backpack.transform, 0f, 0f, 8f, 8f);
        backpack.GridBackpack = grid<InventoryGrid>("GridBackpack", backpack.transform, 0f, 0.5f, 12, 4);
        backpack.GridBag = grid<InventoryGrid>("GridBag", backpack.transform, 0f, 0.5f, 12, 4);
        backpack.GridTrash = grid<InventoryGrid>("GridTrash", backpack.transform, 0f, -3f, 1, 1);
        // Laid over the tabs, the transfer slots take no holds, which would take the tabs' taps.
        backpack.GridTransferGeneral01 = grid<InventoryGrid, InventorySlot>("GridTransferGeneral01", backpack.transform, 0f, 0f, 1, 1);
        backpack.GridTransferGeneral02 = grid<InventoryGrid, InventorySlot>("GridTransferGeneral02", backpack.transform, 0f, 0f, 1, 1);
        backpack.ColorGeneral02 = new Color(0.8f, 0.7f, 0.5f, 1f);
        return backpack;
    }

    /// <summary>
    /// The equipment slots round the paper doll, the rank above, and the stats below: spell
    /// points, whose button opens the spell tree, the three attributes, whose button opens the
    /// attributes window, and the combat strip.
    /// </summary>
    static AvatarUI avatar(Transform prototypes)
    {
        AvatarUI avatar = panel<AvatarUI>("AvatarUI", prototypes);
        avatar.BackgroundImage = sprite("Background", avatar.transform, 0f, 0f, 8f, 9f);
        avatar.AvatarTexturePlane = part<Transform>("AvatarTexturePlane", avatar.transform, 0f, 2f);
        avatar.GridHead = grid<InventoryGrid>("GridHead", avatar.transform, 0f, 3.8f, 1, 1);
        avatar.GridNeck = grid<InventoryGrid>("GridNeck", avatar.transform, 1.5f, 3.8f, 1, 1);
        avatar.GridHandWeapon = grid<InventoryGrid>("GridHandWeapon", avatar.transform, -1.5f, 2.4f, 1, 1);
        avatar.GridBody = grid<InventoryGrid>("GridBody", avatar.transform, 0f, 2.4f, 1, 1);
        avatar.GridHandArmor = grid<InventoryGrid>("GridHandArmor", avatar.transform, 1.5f, 2.4f, 1, 1);
        avatar.GridFeet = grid<InventoryGrid>("GridFeet", avatar.transform, 0f, 1f, 1, 1);
        avatar.GridFinger = grid<InventoryGrid>("GridFinger", avatar.transform, 1.5f, 1f, 1, 1);
        avatar.ExperienceUI = part<ExperienceUI>("ExperienceUI", avatar.transform, -3f, 4f);
        avatar.ExperienceUI.TextRank = part<SpriteTextEx>("TextRank", avatar.ExperienceUI.transform);
        avatar.ExperienceUI.LocRank = BootScene.NewText("LocRank", prototypes, "Rank {Value}");

        StatsUI stats = part<StatsUI>("StatsUI", avatar.transform, 0f, -2f);
        avatar.StatsUI = stats;
        stats.SpellPointsUI = part<SpellPointsUI>("SpellPointsUI", stats.transform, 0f, 1f);
        stats.SpellPointsUI.TextSpellPoints = part<SpriteTextEx>("TextSpellPoints", stats.SpellPointsUI.transform);
        stats.SpellPointsUI.LocSpellPoints = BootScene.NewText("LocSpellPoints", prototypes, "Spell points: {Value}");
        stats.SpellPointsUI.OpensSpellTree = true;
        stats.SpellPointsUI.ButtonSpellTree = button("ButtonSpellTree", stats.SpellPointsUI.transform, 0f, 0f, stats.SpellPointsUI, "OnSpellTree", 3f, 0.8f);
        stats.AttributeSummaryUI = part<AttributeSummaryUI>("AttributeSummaryUI", stats.transform, 0f, 0f);
        stats.AttributeSummaryUI.TextPower = part<SpriteTextEx>("TextPower", stats.AttributeSummaryUI.transform, -1.5f, 0f);
        stats.AttributeSummaryUI.TextFinesse = part<SpriteTextEx>("TextFinesse", stats.AttributeSummaryUI.transform, 0f, 0f);
        stats.AttributeSummaryUI.TextStamina = part<SpriteTextEx>("TextStamina", stats.AttributeSummaryUI.transform, 1.5f, 0f);
        stats.AttributeSummaryUI.ButtonAttributes = button("ButtonAttributes", stats.AttributeSummaryUI.transform, 0f, 0f, stats, "OnAttributes");
        stats.CombatStripLocation = part<Transform>("CombatStripLocation", stats.transform, 0f, -1.2f);
        stats.CombatStripPrefab = part<CombatStrip>("CombatStrip", prototypes);
        stats.CombatStripPrefab.AttackImage = sprite("AttackImage", stats.CombatStripPrefab.transform, -1.5f, 0f, 0.6f, 0.6f);
        stats.CombatStripPrefab.TextAttack = part<SpriteTextEx>("TextAttack", stats.CombatStripPrefab.transform, -1f, 0f);
        stats.CombatStripPrefab.TextDefense = part<SpriteTextEx>("TextDefense", stats.CombatStripPrefab.transform, 0.5f, 0f);
        stats.CombatStripPrefab.TextHealth = part<SpriteTextEx>("TextHealth", stats.CombatStripPrefab.transform, 2f, 0f);
        return avatar;
    }

    /// <summary>
    /// Two pages side by side, a bookmark for each magic family along the top (shown once a spell
    /// of the family is owned), and page turns in the bottom corners.
    /// </summary>
    static SpellbookUI spellbook(Transform prototypes)
    {
        SpellbookUI book = panel<SpellbookUI>("SpellbookUI", prototypes);
        book.Cover = sprite("Cover", book.transform, 0f, 0f, 16f, 9.6f);
        book.LeftPage = page("LeftPage", book.transform, -3.8f);
        book.RightPage = page("RightPage", book.transform, 3.8f);
        button("ButtonPreviousPage", book.transform, -7.5f, -4.2f, book, "OnPreviousPage");
        button("ButtonNextPage", book.transform, 7.5f, -4.2f, book, "OnNextPage");

        CombatManager combat = CombatManager.Instance;
        SpellFamily[] families = { combat.FireMagicFamilyPrefab, combat.WaterMagicFamilyPrefab, combat.ElectricMagicFamilyPrefab, combat.EarthMagicFamilyPrefab, combat.NatureMagicFamilyPrefab, combat.CosmicMagicFamilyPrefab };
        string[] methods = { "OnBookmarkFire", "OnBookmarkIce", "OnBookmarkSky", "OnBookmarkEarth", "OnBookmarkNature", "OnBookmarkCosmic" };
        book.SpellBookmarks = new List<SpellbookUI.SpellBookmark>();
        for (int i = 0; i < families.Length; i++)
        {
            BookUIBookmark bookmark = part<BookUIBookmark>("Bookmark" + families[i].name, book.transform, -5f + 2f * i, 4.6f);
            bookmark.gameObject.SetActive(false);
            button("Button", bookmark.transform, 0f, 0f, book, methods[i]);
            book.SpellBookmarks.Add(new SpellbookUI.SpellBookmark { SpellFamily = families[i], Bookmark = bookmark });
        }
        return book;
    }

    static SpellbookPage page(string name, Transform book, float x)
    {
        SpellbookPage page = part<SpellbookPage>(name, book, x, 0f);
        page.TextName = part<SpriteTextEx>("TextName", page.transform, 0f, 3f);
        page.NewSpellEffect = part<Transform>("NewSpellEffect", page.transform).gameObject;
        page.DragImage = sprite("DragImage", page.transform, 0f, 1f, 1f, 1f);
        return page;
    }

    /// <summary>
    /// The dialog 5 by 3 with the count between its down and up buttons, the value below it, and
    /// OK and Cancel at the bottom; behind it a blocker over the whole screen, in front of it one
    /// that stops its buttons while it fades.
    /// </summary>
    static StackSplitUI stackSplit(Transform prototypes)
    {
        StackSplitUI dialog = panel<StackSplitUI>("StackSplitUI", prototypes);
        dialog.BackgroundInputBlocker = button("BackgroundInputBlocker", dialog.transform, 0f, 0f, null, null, 40f, 40f, 1f);
        dialog.ForegroundInputBlocker = button("ForegroundInputBlocker", dialog.transform, 0f, 0f, null, null, 5f, 3f, -1f);
        dialog.Background = sprite("Background", dialog.transform, 0f, 0f, 5f, 3f);
        dialog.ButtonOk = button("ButtonOk", dialog.transform, -1.2f, -1f, dialog, "OnOk");
        dialog.ButtonCancel = button("ButtonCancel", dialog.transform, 1.2f, -1f, dialog, "OnCancel");
        dialog.ButtonValueDown = button("ButtonValueDown", dialog.transform, -1.5f, 0.8f, null, null);
        dialog.ButtonValueUp = button("ButtonValueUp", dialog.transform, 1.5f, 0.8f, null, null);
        dialog.CountText = part<SpriteTextEx>("CountText", dialog.transform, 0f, 0.8f);
        dialog.ValueText = part<SpriteTextEx>("ValueText", dialog.transform, 0f, 0f);
        dialog.IconValueGold = sprite("IconValueGold", dialog.transform, -0.8f, 0f, 0.5f, 0.5f);
        dialog.IconValueExperience = sprite("IconValueExperience", dialog.transform, -0.8f, 0f, 0.5f, 0.5f);
        dialog.ActorPosition = part<Transform>("ActorPosition", dialog.transform, -2f, 0.8f);
        return dialog;
    }

    /// <summary>
    /// The attributes window, 5 by 3, in front of the character panel: the points left at the top,
    /// a button for each attribute across the middle and Close at the bottom, with a blocker behind
    /// them over the whole window.
    /// </summary>
    static AttributesUI attributes(Transform prototypes)
    {
        AttributesUI window = dialog<AttributesUI>("AttributesUI", prototypes, 5f, 3f, -1f);
        window.TextPoints = part<SpriteTextEx>("TextPoints", window.transform, 0f, 1f);
        window.LocPoints = BootScene.NewText("LocAttributePoints", prototypes, "Attribute points: {Value}");
        button("ButtonPower", window.transform, -1.5f, 0f, window, "OnPower").Text = "Power";
        button("ButtonFinesse", window.transform, 0f, 0f, window, "OnFinesse").Text = "Finesse";
        button("ButtonStamina", window.transform, 1.5f, 0f, window, "OnStamina").Text = "Stamina";
        button("ButtonClose", window.transform, 0f, -1f, window, "OnClose").Text = "Close";
        return window;
    }

    /// <summary>
    /// The spell tree, 8 by 8 in the middle of the screen: a button 4 by 1 for each of its spells
    /// from the top down, 1.5 apart, and Close at the bottom.
    /// </summary>
    static SpellTreeUI spellTree(Transform prototypes)
    {
        SpellTreeUI tree = dialog<SpellTreeUI>("SpellTreeUI", prototypes, 8f, 8f, -1f);
        tree.SpellPrefabs = new List<Spell>(TownData.TreeSpells);
        for (int i = 0; i < tree.SpellPrefabs.Count; i++)
        {
            tree.ButtonSpells.Add(button("ButtonSpell" + (i + 1), tree.transform, 0f, 2f - 1.5f * i, tree, "OnSpell" + (i + 1), 4f, 1f));
        }
        tree.LocSpellOwned = BootScene.NewText("LocSpellOwned", prototypes, "{Value} (rank {Rank})");
        button("ButtonClose", tree.transform, 0f, -3f, tree, "SpellTreeClose").Text = "Close";
        return tree;
    }

    /// <summary>
    /// The spell upgrade window, 5 by 3, in front of the spell tree: what the upgrade does, and
    /// OK and Cancel at the bottom.
    /// </summary>
    static SpellUpgradeUI spellUpgrade(Transform prototypes)
    {
        SpellUpgradeUI window = dialog<SpellUpgradeUI>("SpellUpgradeUI", prototypes, 5f, 3f, -2f);
        window.TextUpgrade = part<SpriteTextEx>("TextUpgrade", window.transform, 0f, 0.5f);
        window.LocUpgrade = BootScene.NewText("LocUpgrade", prototypes, "Upgrade {Value} to rank {Rank} for a spell point?");
        button("ButtonOk", window.transform, -1.25f, -1f, window, "OnUpgrade").Text = "OK";
        button("ButtonCancel", window.transform, 1.25f, -1f, window, "OnCancel").Text = "Cancel";
        return window;
    }

    /// <summary>
    /// A dialog panel width by height at depth z, with its background and, just behind its
    /// buttons, a blocker over all of it that takes the taps between them.
    /// </summary>
    static T dialog<T>(string name, Transform prototypes, float width, float height, float z) where T : Component
    {
        T dialog = panel<T>(name, prototypes);
        dialog.transform.localPosition = new Vector3(0f, 0f, z);
        sprite("Background", dialog.transform, 0f, 0f, width, height);
        button("InputBlocker", dialog.transform, 0f, 0f, null, null, width, height, 0.5f);
        return dialog;
    }

    /// <summary>
    /// A grid whose slots are each a button too, so that held they show their item's tooltip.
    /// </summary>
    internal static T grid<T>(string name, Transform parent, float x, float y, int count, int columns) where T : InventoryGrid
    {
        T grid = grid<T, InventorySlot>(name, parent, x, y, count, columns);
        foreach (InventorySlot slot in grid.GetComponentsInChildren<InventorySlot>(true))
        {
            UIButtonEx hold = slot.gameObject.AddComponent<UIButtonEx>();
            hold.width = 1f;
            hold.height = 1f;
        }
        return grid;
    }

    /// <summary>
    /// A grid of count slots 1 by 1, kSlotSpacing apart in rows of columns, centred on x, y; each
    /// with its background, its highlight and in-use images (hidden) and its value text.
    /// </summary>
    internal static T grid<T, TSlot>(string name, Transform parent, float x, float y, int count, int columns) where T : InventoryGrid where TSlot : InventorySlot
    {
        T grid = part<T>(name, parent, x, y);
        int rows = (count + columns - 1) / columns;
        for (int i = 0; i < count; i++)
        {
            TSlot slot = part<TSlot>("Slot" + i, grid.transform, ((i % columns) - (columns - 1) * 0.5f) * kSlotSpacing, ((rows - 1) * 0.5f - i / columns) * kSlotSpacing);
            slot.Background = sprite("Background", slot.transform, 0f, 0f, 1f, 1f);
            slot.HighlightImage = part<Transform>("Highlight", slot.transform).gameObject;
            slot.HighlightImage.SetActive(false);
            slot.UsingImage = part<Transform>("Using", slot.transform).gameObject;
            slot.UsingImage.SetActive(false);
            slot.TextValue = part<SpriteTextEx>("TextValue", slot.transform, 0f, -0.4f);
        }
        return grid;
    }

    /// <summary>
    /// A panel prefab, inactive until shown.
    /// </summary>
    internal static T panel<T>(string name, Transform prototypes) where T : Component
    {
        T panel = part<T>(name, prototypes);
        panel.gameObject.SetActive(false);
        return panel;
    }

    /// <summary>
    /// The dialog panel, inactive until shown, with its next icon at its lower right.
    /// </summary>
    internal static DialogUI dialog(Transform parent)
    {
        DialogUI dialog = panel<DialogUI>("DialogUI", parent);
        dialog.NextIcon = part<DialogNextIcon>("NextIcon", dialog.transform, 4f, -1f);
        dialog.NextIcon.Images = new List<PackedSpriteEx> { sprite("Image", dialog.NextIcon.transform, 0f, 0f, 0.5f, 0.5f) };
        return dialog;
    }

    internal static PackedSpriteEx sprite(string name, Transform parent, float x, float y, float width, float height)
    {
        PackedSpriteEx sprite = part<PackedSpriteEx>(name, parent, x, y);
        sprite.width = width;
        sprite.height = height;
        return sprite;
    }

    /// <summary>
    /// A button, 1 by 1 unless sized, that invokes the script's method when tapped; z puts it
    /// behind (positive) or in front of (negative) its parent.
    /// </summary>
    internal static UIButtonEx button(string name, Transform parent, float x, float y, MonoBehaviour script, string method, float width = 1f, float height = 1f, float z = 0f)
    {
        UIButtonEx button = part<UIButtonEx>(name, parent, x, y);
        button.transform.localPosition = new Vector3(x, y, z);
        button.width = width;
        button.height = height;
        button.scriptWithMethodToInvoke = script;
        button.methodToInvoke = method;
        return button;
    }

    internal static T part<T>(string name, Transform parent, float x = 0f, float y = 0f) where T : Component
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent, false);
        gameObject.transform.localPosition = new Vector3(x, y, 0f);
        return (typeof(T) == typeof(Transform)) ? (T)(Component)gameObject.transform : gameObject.AddComponent<T>();
    }
}
