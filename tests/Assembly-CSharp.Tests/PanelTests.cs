/*
 * Drives the game's panels the way a player would. start boots a gauntlet level with the listed
 * tutorials already completed, item puts test items into chosen inventory slots, and tap, drag and
 * Boot.Key feed screen and key input, with frames between steps for the UI to react. Assertions
 * then read bound inventories, slot contents, texts, floaty texts and logs. s_prefabs is set by
 * start, so start must run before item.
 */
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class PanelTests
{
    /// <summary>
    /// Prefab root handed out by Boot.Gauntlet in start; item makes its prefabs under it.
    /// </summary>
    static Transform s_prefabs;

    /// <summary>
    /// A new gauntlet's first level with the host's player and UI, its panels' tips already done,
    /// after the frame that binds the shortcut bar. With clearBackpack the starting loot leaves
    /// the backpack to the test's items.
    /// </summary>
    static Player start(bool clearBackpack = true)
    {
        Player player = Boot.Gauntlet(out s_prefabs);
        foreach (Tutorial.Id id in new[] { Tutorial.Id.Inventory, Tutorial.Id.InventoryShortcut, Tutorial.Id.SpellbookTab, Tutorial.Id.Spellbook, Tutorial.Id.Avatar, Tutorial.Id.AvatarStats, Tutorial.Id.Attributes })
            Tutorial.Instance.Complete(id, true);
        // Without the clear, General1 keeps the starting loot: the healing potion in slot 0, a
        // weapon in 1, armour in 2 and a stack of 5 rations in 3. The start(false) tests rely on
        // this layout.
        if (clearBackpack)
            player.GetInventoryById(Inventory.Id.General1).DestroyContents();
        Boot.Frames(1);
        return player;
    }

    static T item<T>(string name, Inventory inventory, int slot, SpellFamily family = null) where T : Item
    {
        // Every test prefab is worth 10 gold, which the stack split values are built on.
        T prefab = Boot.Prefab<T>(name, s_prefabs);
        prefab.GoldValue = 10;
        // Only spells get a family: a new execute skill in that family, which the spellbook test's
        // bookmarks and page order depend on.
        if (family != null)
        {
            (prefab as Spell).ExecuteSkillPrototype = new GameObject(name + "Skill").AddComponent<SkillPrototype>();
            (prefab as Spell).ExecuteSkillPrototype.FamilyPrefab = family;
        }
        // The copy is created on player one's map and then moved into the given inventory slot.
        T actor = (T)Player.GetPlayer(Player.Index.One).Map.CreateActor(new ActorSpec(prefab));
        actor.ChangeInventoryLocation(new InventoryLocation(inventory, slot));
        return actor;
    }

    static Vector3 screen(Component component)
    {
        // The UI camera point of the component, used as the press position.
        return CameraManager.Instance.UICamera.WorldToScreenPoint(component.transform.position);
    }

    static void tap(Component component)
    {
        Boot.Tap(screen(component));
    }

    static void drag(Component from, Component to)
    {
        // Press on from, then on to with the press held, then release on to, each step in its own
        // frame so the UI sees a drag rather than a tap.
        Input.Press(screen(from));
        Boot.Frames(1);
        Input.Press(screen(to));
        Boot.Frames(1);
        Input.Release(screen(to));
        Boot.Frames(1);
    }

    static UIButtonEx button(Component window, string method)
    {
        // Single throws unless exactly one button under window invokes the named method.
        return window.GetComponentsInChildren<UIButtonEx>().Single(button => button.methodToInvoke == method);
    }

    static string[] floaties()
    {
        // Texts of every FloatyText in the scene, used to assert which messages were shown.
        return ((FloatyText[])Object.FindObjectsOfType(typeof(FloatyText))).Select(floaty => floaty.SpriteText.Text).ToArray();
    }

    [Fact]
    public void TheBackpackShowsTheGeneralInventoriesHighlightsAnItemAndMovesADraggedItem()
    {
        Player player = start();
        Inventory general1 = player.GetInventoryById(Inventory.Id.General1);
        Inventory general2 = player.GetInventoryById(Inventory.Id.General2);
        Inventory trash = player.GetInventoryById(Inventory.Id.Trash);
        Item potion = item<Item>("Potion", general1, 2);
        item<Item>("Scroll", general2, 5);

        Boot.Key(KeyCode.I, 1);
        BackpackUI backpack = BackpackUI.Instance;
        InventorySlot potionSlot = backpack.GridBackpack.GetInventorySlot(2);
        Assert.Same(general1, backpack.GridBackpack.BoundInventory);
        Assert.Same(potion, potionSlot.GetBoundActor());
        Assert.True(potion.gameObject.activeSelf);
        Assert.Same(trash, backpack.GridTrash.BoundInventory);

        // The bag's tab turns the backpack's side to the bag.
        tap(DualWindowUI.Instance.GetTabByPageId(DualWindowUI.PageId.BagUI));
        Assert.Same(general2, backpack.GridBag.BoundInventory);
        // Turning to the bag unbinds General1 and hides its items.
        Assert.Null(general1.InventoryGrid);
        Assert.False(potion.gameObject.activeSelf);

        // Highlighting an item of the backpack turns back to it.
        backpack.HighlightActor(potion);
        Assert.Same(general1, backpack.GridBackpack.BoundInventory);
        Assert.True(potionSlot.HighlightImage.activeSelf);

        // Dragging to the trash moves the potion, which empties slot 2 of both General1 and its
        // grid slot.
        drag(potionSlot, backpack.GridTrash.GetInventorySlot(0));
        Assert.Same(trash, potion.InventoryLocation.Inventory);
        Assert.Null(general1.GetActor(2));
        Assert.Null(potionSlot.GetBoundActor());
        Assert.Same(potion, backpack.GridTrash.GetInventorySlot(0).GetBoundActor());

        // Escape closes the backpack and unbinds the trash.
        Boot.Key(KeyCode.Escape, 1);
        Assert.False(backpack.gameObject.activeSelf);
        Assert.Null(trash.InventoryGrid);

        // Shown for no player, it tells so and binds nothing.
        Assert.Contains("No player for bind to inventory ui", Boot.LogOf(() => backpack.ShowPanel(null, general1, true)));
        Assert.Null(general1.InventoryGrid);
    }

    [Fact]
    public void TheStartingLootGoesOnFromTheBackpackEachPieceOnlyIntoItsKindsSlotAndThePotionTappedInTheShortcutBarHeals()
    {
        Player player = start(false);
        Boot.Key(KeyCode.I, 1);
        InventoryGrid backpack = BackpackUI.Instance.GridBackpack;
        AvatarUI avatar = AvatarUI.Instance;
        List<Actor> loot = GauntletManager.Instance.StartingPlayerLoot.ItemPrefabs;
        for (int i = 0; i < loot.Count; i++)
            Assert.Same(loot[i], backpack.GetInventorySlot(i).GetBoundActor().ParentPrefab);
        Assert.Same(LootManager.Instance.HealingItemPrefab, loot[0]);
        Assert.Equal(loot.Count, GameStats.Instance.ItemsPickedUp);

        // Each equipment slot takes only its kind: armour is no weapon, a potion or rations no armour.
        drag(backpack.GetInventorySlot(2), avatar.GridHandWeapon.GetInventorySlot(0));
        drag(backpack.GetInventorySlot(0), avatar.GridHead.GetInventorySlot(0));
        drag(backpack.GetInventorySlot(3), avatar.GridBody.GetInventorySlot(0));
        // None of the refused drops opened the split dialog, and every piece is still in its slot.
        Assert.False(StackSplitUI.Instance.gameObject.activeSelf);
        for (int i = 0; i < loot.Count; i++)
            Assert.Same(loot[i], backpack.GetInventorySlot(i).GetBoundActor().ParentPrefab);
        drag(backpack.GetInventorySlot(1), avatar.GridHandWeapon.GetInventorySlot(0));
        // The weapon equips and a single Equipped floaty shows.
        Assert.Equal(new[] { "Equipped" }, floaties());
        drag(backpack.GetInventorySlot(2), avatar.GridBody.GetInventorySlot(0));
        InventorySlot shortcut = ShortcutUI.Instance.GridShortcut.GetInventorySlot(0);
        drag(backpack.GetInventorySlot(0), shortcut);
        Assert.True(((Equipment)avatar.GridHandWeapon.GetInventorySlot(0).GetBoundActor()).IsEquipped);
        Assert.True(((Equipment)avatar.GridBody.GetInventorySlot(0).GetBoundActor()).IsEquipped);
        Assert.Same(loot[0], shortcut.GetBoundActor().ParentPrefab);
        // Moves between the player's own inventories are no pickups.
        Assert.Equal(loot.Count, GameStats.Instance.ItemsPickedUp);
        Boot.Key(KeyCode.Escape, 1);

        // Health 10 queues the heal tutorial; 150 frames pass before the potion is tapped.
        player.Properties.SetFloat(Property.Health, 10f);
        Assert.True(Tutorial.Instance.IsTaskCurrentOrQueued(Tutorial.Id.DungeonHeal));
        Boot.Frames(150);
        tap(shortcut);
        // The tap drinks the potion: Healed shows, health is full, the tutorial completes, and no
        // potion is left on the player.
        Assert.Equal(new[] { "Healed" }, floaties());
        Assert.Equal(player.Properties.GetFloat(Property.HealthMax), player.Properties.GetFloat(Property.Health));
        Assert.True(Tutorial.Instance.HasCompleted(Tutorial.Id.DungeonHeal));
        Assert.Null(shortcut.GetBoundActor());
        Assert.Equal(0, player.Inventories.GetCountOfType(loot[0], Inventory.Filter.OnPerson));
    }

    [Fact]
    public void TheAttributesWindowRaisesAnAttributeForEachPointAndRefusesOnceNoneIsLeft()
    {
        Player player = start();
        Boot.Key(KeyCode.I, 1);
        AttributeSummaryUI summary = AvatarUI.Instance.StatsUI.AttributeSummaryUI;
        tap(summary.ButtonAttributes);
        AttributesUI window = AttributesUI.Instance;
        // A fresh player starts with 2 attribute points.
        Assert.Equal("Attribute points: 2", window.TextPoints.Text);

        tap(button(window, "OnPower"));
        tap(button(window, "OnPower"));
        // The third tap, on Stamina, finds no point left and is refused, so Stamina stays 0.
        tap(button(window, "OnStamina"));
        Assert.Equal(2, player.Properties.GetInt(Property.AttributePowerBase));
        Assert.Equal(0, player.Properties.GetInt(Property.AttributeStaminaBase));
        Assert.Equal(0, player.Properties.GetInt(Property.AttributePointsAvailable));
        Assert.Equal("2", summary.TextPower.Text);
        tap(button(window, "OnClose"));
        Assert.False(window.gameObject.activeSelf);
    }

    [Fact]
    public void TheSpellTreeLearnsASpellAtRankOneForAPointOntoTheShortcutBarAndUpgradesAnOwnedOneUpToThePlayersRankAndTheClosingBookHoldsInput()
    {
        Player player = start();
        Boot.Key(KeyCode.I, 1);
        tap(AvatarUI.Instance.StatsUI.SpellPointsUI.ButtonSpellTree);
        SpellTreeUI tree = SpellTreeUI.Instance;
        // Opening the tree hides the dual window.
        Assert.False(DualWindowUI.Instance.gameObject.activeSelf);

        // Tapping the first spell learns it; 90 frames let it land at rank 1 in shortcut slot 0
        // and equipped.
        tap(tree.ButtonSpells[0]);
        Boot.Frames(90);
        Spell spark = player.GetSpell(tree.SpellPrefabs[0]);
        Assert.Equal(1, spark.GetRank());
        Assert.Same(spark, ShortcutUI.Instance.GridShortcut.GetInventorySlot(0).GetBoundActor());
        Assert.True(spark.IsEquipped);
        // Until the book's cover is hidden and the tree back, a tap on the map is the book's.
        MapCoord at = player.Coord;
        MapCoord open = Boot.OpenAround(player);
        Boot.Key(KeyCode.Escape, 5);
        // Screen point of the open cell, taking 640,360 as the player's cell and 72 pixels per
        // cell with screen Y going down; X and Y each one more gives 712,288.
        Boot.Tap(new Vector2(640f + 72f * (open.X - at.X), 360f - 72f * (open.Y - at.Y)));
        Boot.Frames(20);
        Assert.Equal(at, player.Coord);
        tap(tree.ButtonSpells[1]);
        // With the only point spent, the second spell is not learned.
        Assert.Null(player.GetSpell(tree.SpellPrefabs[1]));
        Assert.Equal(0, player.Properties.GetInt(Property.SpellPointsAvailable));
        Assert.Equal("Spark (rank 1)", tree.ButtonSpells[0].Text);

        // LevelUp takes the player to rank 2; each pass taps upgrade and then gives the point
        // back.
        player.LevelUp();
        for (int i = 0; i < 2; i++)
        {
            tap(tree.ButtonSpells[0]);
            tap(button(SpellUpgradeUI.Instance, "OnUpgrade"));
            player.Properties.SetInt(Property.SpellPointsAvailable, 1);
        }
        // The second upgrade would take the spell past the player's rank 2.
        Assert.Equal(2, spark.GetRankBase());
        Assert.Equal("Spark (rank 2)", tree.ButtonSpells[0].Text);
        tap(button(tree, "SpellTreeClose"));
        // Closing the tree brings the avatar panel back.
        Assert.True(AvatarUI.Instance.IsShown());
    }

    [Fact]
    public void AStackDroppedOnAnEmptySlotSplitsAsChosenAndCancelOrEscapeMovesNothing()
    {
        Player player = start(false);
        Boot.Key(KeyCode.I, 1);
        InventoryGrid backpack = BackpackUI.Instance.GridBackpack;
        Item rations = (Item)backpack.GetInventorySlot(3).GetBoundActor();
        StackSplitUI dialog = StackSplitUI.Instance;

        // Dropping the 5 rations on empty slot 4 opens the split dialog at 2; Ok leaves 3 and puts
        // a stack of 2 from the same prefab in slot 4.
        drag(backpack.GetInventorySlot(3), backpack.GetInventorySlot(4));
        Assert.Equal("2", dialog.CountText.Text);
        tap(dialog.ButtonOk);
        Actor split = backpack.GetInventorySlot(4).GetBoundActor();
        Assert.Equal(3, rations.Properties.GetInt(Property.Quantity));
        Assert.Equal(2, split.Properties.GetInt(Property.Quantity));
        Assert.Same(rations.ParentPrefab, split.ParentPrefab);

        drag(backpack.GetInventorySlot(3), backpack.GetInventorySlot(5));
        // Cancel, and in the next drop Escape, close the dialog without moving anything.
        tap(dialog.ButtonCancel);
        Assert.Null(backpack.GetInventorySlot(5).GetBoundActor());
        Assert.Equal(3, rations.Properties.GetInt(Property.Quantity));

        drag(backpack.GetInventorySlot(3), backpack.GetInventorySlot(5));
        Boot.Key(KeyCode.Escape, 1);
        Assert.False(dialog.gameObject.activeSelf);
        // Escape closes only the dialog; the backpack stays shown.
        Assert.True(BackpackUI.Instance.IsShown());
        Assert.Equal(3, rations.Properties.GetInt(Property.Quantity));
    }

    [Fact]
    public void WhileTheSplitDialogIsOpenADragMovesNothingAndASplitOntoATakenSlotLosesNothing()
    {
        Player player = start(false);
        Boot.Key(KeyCode.I, 1);
        InventoryGrid backpack = BackpackUI.Instance.GridBackpack;
        Item sword = (Item)backpack.GetInventorySlot(1).GetBoundActor();
        Item rations = (Item)backpack.GetInventorySlot(3).GetBoundActor();

        drag(backpack.GetInventorySlot(3), backpack.GetInventorySlot(4));
        // With the dialog open, dragging the sword moves nothing.
        drag(backpack.GetInventorySlot(1), backpack.GetInventorySlot(5));
        Assert.Same(sword, backpack.GetInventorySlot(1).GetBoundActor());

        // The sword now takes the pending split's target slot 4, so Ok moves nothing, logs no
        // Moved, and keeps all 5 rations in slot 3.
        sword.ChangeInventoryLocation(new InventoryLocation(player.GetInventoryById(Inventory.Id.General1), 4));
        string log = Boot.LogOf(() => tap(StackSplitUI.Instance.ButtonOk));
        Assert.DoesNotContain("Moved", log);
        Assert.Same(sword, backpack.GetInventorySlot(4).GetBoundActor());
        Assert.Equal(5, rations.Properties.GetInt(Property.Quantity));
        Assert.Same(rations, backpack.GetInventorySlot(3).GetBoundActor());
    }

    [Fact]
    public void AHeldItemShowsItsTooltipWithItsAttackComparedToTheEquippedWeaponUntilLetGo()
    {
        Player player = start(false);
        // A rank 3 copy of the starting weapon is equipped, so the rank 1 sword in the backpack
        // compares lower.
        ActorSpec spec = new ActorSpec(GauntletManager.Instance.StartingPlayerLoot.ItemPrefabs[1]);
        spec.Rank = 3;
        Weapon better = (Weapon)player.Map.CreateActor(spec);
        better.ChangeInventoryLocation(new InventoryLocation(player.GetInventoryById(Inventory.Id.HandWeapon), 0));
        better.Equip(true, Equipment.EquipOption.None);
        Boot.Key(KeyCode.I, 1);
        Vector3 sword = screen(BackpackUI.Instance.GridBackpack.GetInventorySlot(1));

        Input.Press(sword);
        // After 20 frames of holding there is no tooltip yet; after 40 it shows.
        Boot.Frames(20);
        Assert.Null(TooltipManager.Instance.GetComponentInChildren<Tooltip>());
        Boot.Frames(20);
        Tooltip tooltip = TooltipManager.Instance.GetComponentInChildren<Tooltip>();
        Assert.Equal(new[] { "Rank 1", "Attack 2: 2" }, Enumerable.Range(0, tooltip.NumLines).Select(i => tooltip.GetLine(i).Text.PlainText));
        Assert.Equal("Lower(Clone)", tooltip.GetLine(1).ComparisonIcon.name);
        // Letting go removes the tooltip within a frame.
        Input.Release(sword);
        Boot.Frames(1);
        Assert.Null(TooltipManager.Instance.GetComponentInChildren<Tooltip>());
    }

    [Fact]
    public void APotionHeldInTheShortcutBarShowsItsTooltipAndIsNotDrunk()
    {
        Player player = start(false);
        InventorySlot shortcut = ShortcutUI.Instance.GridShortcut.GetInventorySlot(0);
        Actor potion = player.GetInventoryById(Inventory.Id.General1).GetActor(0);
        // The potion moves into shortcut slot 0, and a frame passes for the bar to bind it.
        potion.ChangeInventoryLocation(new InventoryLocation(player.GetInventoryById(Inventory.Id.Shortcut), 0));
        Boot.Frames(1);

        // A 40-frame hold logs a tooltip and leaves the potion in place; only the tap afterwards
        // uses it up.
        string log = Boot.LogOf(() =>
        {
            Input.Press(screen(shortcut));
            Boot.Frames(40);
            Input.Release(screen(shortcut));
            Boot.Frames(1);
        });
        Assert.Contains("Tooltip:", log);
        Assert.Same(potion, shortcut.GetBoundActor());
        tap(shortcut);
        Assert.Null(shortcut.GetBoundActor());
    }

    [Fact]
    public void TheCharacterPanelShowsTheEquipmentAndItsStatsFollowWhatIsPutOn()
    {
        Player player = start();
        Equipment armour = item<Equipment>("Armour", player.GetInventoryById(Inventory.Id.General1), 0);
        // A defense bonus and the armour actor class let the body slot take it and change the
        // defense once it is worn.
        armour.Properties.SetFloat(Property.DefenseBonusOfRank, 0.5f);
        armour.ActorClassPrefab = ActorManager.Instance.ArmorActorClassPrefab;

        Boot.Key(KeyCode.I, 1);
        AvatarUI avatar = AvatarUI.Instance;
        CombatStrip strip = avatar.StatsUI.CombatStrip;
        Assert.Same(player.GetInventoryById(Inventory.Id.Body), avatar.GridBody.BoundInventory);
        string defense = strip.TextDefense.Text;
        Assert.Equal(player.Properties.GetFloat(Property.Defense).ToFloatDisplayString(), defense);
        // Health reads 100 over the max.
        Assert.Equal("100/" + player.Properties.GetFloat(Property.HealthMax).ToFloatDisplayString(), strip.TextHealth.Text);

        // Dragging onto the body slot equips it; the defense text changes and matches the new
        // Defense value.
        drag(BackpackUI.Instance.GridBackpack.GetInventorySlot(0), avatar.GridBody.GetInventorySlot(0));
        Assert.True(armour.IsEquipped);
        Assert.Same(armour, avatar.GridBody.GetInventorySlot(0).GetBoundActor());
        Assert.NotEqual(defense, strip.TextDefense.Text);
        Assert.Equal(player.Properties.GetFloat(Property.Defense).ToFloatDisplayString(), strip.TextDefense.Text);
    }

    [Fact]
    public void TheSpellbookHasAPagePerSpellInOrderTurnsToABookmarksFamilyAndEquipsANewSpellToTheFirstFreeShortcut()
    {
        Player player = start();
        CombatManager combat = CombatManager.Instance;
        Inventory general1 = player.GetInventoryById(Inventory.Id.General1);
        Inventory shortcut = player.GetInventoryById(Inventory.Id.Shortcut);
        Spell blaze = item<Spell>("Blaze", general1, 0, combat.FireMagicFamilyPrefab);
        Spell quake = item<Spell>("Quake", general1, 1, combat.EarthMagicFamilyPrefab);
        Spell spark = item<Spell>("Spark", general1, 2, combat.ElectricMagicFamilyPrefab);
        Spell ember = item<Spell>("Ember", shortcut, 0, combat.FireMagicFamilyPrefab);

        // B opens the spellbook with blaze on the left page and ember facing it.
        Boot.Key(KeyCode.B, 20);
        SpellbookUI book = SpellbookUI.Instance;
        // There is one page per spell: three in General1 and ember in the shortcut bar.
        Assert.Equal(4, book.NumPages);
        Assert.Same(blaze, ((SpellbookPage)book.LeftPage).Spell);
        Assert.Same(ember, ((SpellbookPage)book.RightPage).Spell);
        // Only the bookmarks of families that are present are shown.
        Assert.Equal(new[] { true, false, true, true, false, false }, book.SpellBookmarks.Select(mark => mark.Bookmark.gameObject.activeSelf));

        // The fourth bookmark turns to spark, on left page 2, with quake facing it.
        tap(book.SpellBookmarks[3].Bookmark);
        Assert.Equal(2, book.CurrentLeftPageIndex);
        Assert.Same(spark, ((SpellbookPage)book.LeftPage).Spell);
        Assert.Same(quake, ((SpellbookPage)book.RightPage).Spell);
        Boot.Key(KeyCode.Escape, 20);
        Assert.False(book.gameObject.activeSelf);

        Spell frost = item<Spell>("Frost", general1, 3, combat.WaterMagicFamilyPrefab);
        // Opened for a new spell, the book turns to frost with the new-spell effect. After 61 more
        // frames it has gone to the first free shortcut slot, 1, and is equipped, while ember is
        // not.
        book.OpenSpellbook(player, new DualWindowUI.Settings(), frost, true);
        Boot.Frames(20);
        Assert.Same(frost, ((SpellbookPage)book.LeftPage).Spell);
        Assert.True(((SpellbookPage)book.LeftPage).NewSpellEffect.activeSelf);
        Boot.Frames(61);
        Assert.Equal(1, frost.InventoryLocation.Slot);
        Assert.Same(shortcut, frost.InventoryLocation.Inventory);
        Assert.True(frost.IsEquipped);
        Assert.False(ember.IsEquipped);
        Assert.False(((SpellbookPage)book.LeftPage).DragImage.gameObject.activeSelf);
    }

    [Fact]
    public void ANewSpellStaysPutWhenTheShortcutBarIsFull()
    {
        Player player = start();
        Inventory shortcut = player.GetInventoryById(Inventory.Id.Shortcut);
        // Four potions fill every shortcut slot.
        for (int i = 0; i < 4; i++)
            item<Item>("Potion" + i, shortcut, i);
        Spell frost = item<Spell>("Frost", player.GetInventoryById(Inventory.Id.General1), 0, CombatManager.Instance.WaterMagicFamilyPrefab);

        SpellbookUI.Instance.OpenSpellbook(player, new DualWindowUI.Settings(), frost, true);
        Boot.Frames(90);
        // With no free slot, the new spell stays in General1, unequipped.
        Assert.Equal(Inventory.Id.General1, frost.InventoryLocation.Inventory.Prototype.Id);
        Assert.False(frost.IsEquipped);
    }

    [Fact]
    public void TheStackSplitDialogKeepsTheQuantityWithinItsLimitsAndCallsBackWithIt()
    {
        Player player = start();
        Item gems = item<Item>("Gems", player.GetInventoryById(Inventory.Id.General1), 0);
        gems.Properties.SetInt(Property.Quantity, 5);
        int quantity = 0;
        Item cancelled = null;
        StackSplitUI.Settings settings = new StackSplitUI.Settings
        {
            Item = gems,
            QuantityLimit = 3,
            Context = StackSplitUI.ValueContext.Sell,
            ScreenPosition = new Vector3(640f, 360f, 0f),
            OkLabel = "Sell",
            CancelLabel = "Keep",
            OkCallback = (item, count, invLoc, param) => quantity = count,
            CancelCallback = (item, param) => cancelled = item,
        };
        StackSplitUI dialog = StackSplitUI.Instance;

        dialog.Show(settings);
        // No initial quantity: the most the limit allows.
        Assert.Equal("3", dialog.CountText.Text);
        // Selling values each gem at 5: 15 for 3, and 5 for 1.
        Assert.Equal("15", dialog.ValueText.Text);
        // Up stops at the limit of 3; three downs stop at 1.
        tap(dialog.ButtonValueUp);
        Assert.Equal("3", dialog.CountText.Text);
        for (int i = 0; i < 3; i++)
            tap(dialog.ButtonValueDown);
        Assert.Equal("1", dialog.CountText.Text);
        Assert.Equal("5", dialog.ValueText.Text);
        tap(dialog.ButtonOk);
        // Ok calls back with 1 and closes the dialog.
        Assert.Equal(1, quantity);
        Assert.False(dialog.gameObject.activeSelf);

        dialog.Show(settings);
        tap(dialog.ButtonCancel);
        // Cancel calls back with the item and closes the dialog.
        Assert.Same(gems, cancelled);
        Assert.False(dialog.gameObject.activeSelf);
    }

    [Fact]
    public void APurchaseThePlayerCannotPayForLeavesTheStackSplitDialogOpen()
    {
        Player player = start();
        Item gems = item<Item>("Gems", player.GetInventoryById(Inventory.Id.General1), 0);
        // With 5 gold, OnOk does not call back and the dialog stays open.
        player.Properties.SetInt(Property.Gold, 5);
        bool bought = false;
        StackSplitUI.Settings settings = new StackSplitUI.Settings
        {
            Item = gems,
            Context = StackSplitUI.ValueContext.Buy,
            OkLabel = "Buy",
            CancelLabel = "Leave",
            OkCallback = (item, count, invLoc, param) => bought = true,
        };
        StackSplitUI.Instance.Show(settings);
        StackSplitUI.Instance.OnOk();
        Assert.False(bought);
        Assert.True(StackSplitUI.Instance.gameObject.activeSelf);
    }
}
