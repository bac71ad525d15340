/*
 * Spellbook built on BookUI, with one page per spell the subject carries on its person, sorted by
 * SpellSorter, and at least two pages. OpenSpellbook closes the spell upgrade and spell tree
 * views, collects the spells, enables their family bookmarks and opens the book, optionally at a
 * given spell marked as new. When that page comes into view, onViewing plays its new-spell effect
 * once. tryAutoEquipSpell then tweens the spell image to the first free shortcut slot with input
 * disabled, and onAutoEquipAnimComplete moves and equips the spell. Closing resets the HUD, and
 * hiding the cover reopens the spell tree if opening the book closed it.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

public class SpellbookUI : BookUI
{
    /// <summary>
    /// Pairs a spell family with its bookmark widget; findBookmarkByFamily returns the first entry
    /// whose family matches.
    /// </summary>
    [System.Serializable]
    public class SpellBookmark
    {
        public SpellFamily SpellFamily;
        public BookUIBookmark Bookmark;
    }
    public List<SpellBookmark> SpellBookmarks;

    public float AutoEquipTimeInSeconds = 1.0f;
    public Tween.Ease AutoEquipEase = Tween.Ease.BackInOut;

    /// <summary>
    /// Spells in page order, where page i shows m_spells[i]; created in OnSystemCreated and
    /// refilled by getSpells.
    /// </summary>
    private List<Spell> m_spells;
    /// <summary>
    /// Page index that shows the new-spell effect the next time it is viewed; -1 means none.
    /// </summary>
    private int m_newEffectOnOpenPageIndex = -1; // No new effect

    private Tween.TweenCallback m_onAutoEquipAnimComplete;

    private DualWindowUI.Settings m_spellTreeDualWindowUISettingsOnClose;
    /// <summary>
    /// Set when opening the book closed the spell tree; onCoverHidden reopens the tree with
    /// m_spellTreeDualWindowUISettingsOnClose and clears both.
    /// </summary>
    private bool m_openSpellTreeUIOnClose;

    public override int NumPages
    {
        // Never fewer than two pages, so a full spread exists: 1 spell gives 2 pages, 5 spells
        // give 5.
        get { return (m_spells.Count > 2) ? m_spells.Count : 2; }
    }

    public int NewEffectOnOpenPageIndex { get { return m_newEffectOnOpenPageIndex; } }


    public static SpellbookUI Instance { get { return GameLogicUI.Instance.SpellbookUI; } }


    public override void OnSystemCreated()
    {
        // The list and the cached callback must exist before OpenSpellbook or any page
        // configuration runs.
        base.OnSystemCreated();
        m_spells = new List<Spell>();
        m_onAutoEquipAnimComplete = onAutoEquipAnimComplete;
    }

    public void OpenSpellbook(Actor subject, DualWindowUI.Settings uiSettingsOnClose = new DualWindowUI.Settings(),
        Spell viewingSpell = null, bool viewingNewSpell = false)
    {
        // Opening an already active book does nothing.
        if (gameObject.activeInHierarchy)
        {
            return;
        }

        SpellUpgradeUI spellUpgradeUI = SpellUpgradeUI.Instance;
        if (spellUpgradeUI != null && spellUpgradeUI.gameObject.activeInHierarchy)
        {
            spellUpgradeUI.OnCancel();
        }

        SpellTreeUI spellTreeUI = SpellTreeUI.Instance;
        if(spellTreeUI != null)
        {
            // The spell tree's close settings are taken before it is closed, and it is marked for
            // reopening only when SpellTreeClose reports that it closed.
            m_spellTreeDualWindowUISettingsOnClose = spellTreeUI.CancelDualWindowUIOnClose();
            if (spellTreeUI.SpellTreeClose())
            {
                m_openSpellTreeUIOnClose = true;
            }
        }

        ContextMenuManager.Instance.CancelStack();

        getSpells(subject, m_spells);
        configureBookmarks();

        int initialPageIndex = 0;
        if (viewingSpell != null)
        {
            // A spell not in the list gives IndexOf -1, which also leaves the new-spell marker at
            // -1, so no effect is shown.
            initialPageIndex = m_spells.IndexOf(viewingSpell);
        }

        if (viewingNewSpell)
        {
            m_newEffectOnOpenPageIndex = initialPageIndex;
        }
        else
        {
            m_newEffectOnOpenPageIndex = -1;
        }

        base.Open(subject, uiSettingsOnClose, initialPageIndex);
    }

    private void getSpells(Actor subject, List<Spell> spells)
    {
        // With no subject or no inventories the list is not cleared and keeps the spells from the
        // previous opening.
        if (subject == null || subject.Inventories == null)
        {
            return;
        }

        if (spells == null)
        {
            Debug.LogError("No spell storage");
            return;
        }

        spells.Clear();

        // Only inventories on the subject's person are searched, and actors that are not spells
        // are skipped.
        InventoryCollection.EnumerateOption enumerateOption = InventoryCollection.EnumerateOption.OnPersonInventories;

        foreach (Actor actor in subject.Inventories.EnumerateActors(enumerateOption, Inventory.EnumerateOption.None, null))
        {
            Spell spell = actor as Spell;
            if (spell != null)
            {
                spells.Add(spell);
            }
        }

        // Sorting fixes page order, which page indices, turnToFamily and the new-spell index all
        // rely on.
        spells.Sort(SpellSorter.Instance);
    }

    protected override void configurePage(BookUIPage page, int pageIndex, Actor subject)
    {
        base.configurePage(page, pageIndex, subject);

        SpellbookPage spellPage = page as SpellbookPage;
        if (spellPage == null)
        {
            Debug.LogError("Expected spellbook page but found " + page);
            return;
        }

        Spell spell = null;
        // Indices past the spell list, such as page 1 when there is a single spell, get a null
        // spell.
        if ((pageIndex >= 0) && (pageIndex < m_spells.Count))
        {
            spell = m_spells[pageIndex];
        }

        spellPage.Configure(spell);
    }

    private void configureBookmarks()
    {
        // Each spell enables its family's bookmark; a family with no configured bookmark logs an
        // error and is skipped.
        if (m_spells.Count > 0)
        {
            for (int i = 0; i < m_spells.Count; i++)
            {
                Spell spell = m_spells[i];
                SpellFamily family = spell.FamilyPrefab;
                SpellBookmark bookmark = findBookmarkByFamily(family);
                if (bookmark == null)
                {
                    Debug.LogError("No bookmark for spell family " + family);
                    continue;
                }
                else
                {
                    bookmark.Bookmark.Enable(true);
                }
            }
        }
    }

    private SpellBookmark findBookmarkByFamily(SpellFamily family)
    {
        if(family == null)
        {
            Debug.LogError("Trying to serach for bookmark for null family");
            return null;
        }

        // Linear search returning the first matching entry, or null when none matches.
        for(int i = 0; i < SpellBookmarks.Count; i++)
        {
            SpellBookmark bookmark = SpellBookmarks[i];
            if(bookmark.SpellFamily == family)
            {
                return bookmark;
            }
        }

        return null;
    }

    /// <summary>
    /// Each bookmark handler maps to a CombatManager family prefab; Ice uses the water family and
    /// Sky the electric family.
    /// </summary>
    public void OnBookmarkFire()
    {
        turnToFamily(CombatManager.Instance.FireMagicFamilyPrefab);
    }

    public void OnBookmarkIce()
    {
        turnToFamily(CombatManager.Instance.WaterMagicFamilyPrefab);
    }

    public void OnBookmarkSky()
    {
        turnToFamily(CombatManager.Instance.ElectricMagicFamilyPrefab);
    }

    public void OnBookmarkEarth()
    {
        turnToFamily(CombatManager.Instance.EarthMagicFamilyPrefab);
    }

    public void OnBookmarkNature()
    {
        turnToFamily(CombatManager.Instance.NatureMagicFamilyPrefab);
    }

    public void OnBookmarkCosmic()
    {
        turnToFamily(CombatManager.Instance.CosmicMagicFamilyPrefab);
    }

    public void turnToFamily(SpellFamily spellFamily)
    {
        if (m_spells != null)
        {
            for (int i = 0; i < m_spells.Count; i++)
            {
                Spell spell = m_spells[i];
                // Stops at the first spell of the family in sorted order; if the subject has none,
                // the page does not change.
                if (spell.FamilyPrefab == spellFamily)
                {
                    int pageIndex = i;

                    // Attempt to turn to the left page of the spread if the page is a right page
                    if (pageIndex % 2 == 1)
                    {
                        pageIndex--;
                    }

                    FlipDir dir = FlipDir.Forward;
                    if (pageIndex < CurrentLeftPageIndex)
                    {
                        dir = FlipDir.Backward;
                    }

                    turnTo(pageIndex, dir);
                    break;
                }
            }
        }
    }

    public override bool Close()
    {
        // The HUD returns to Default only when the base class actually closed the book.
        bool closed = base.Close();
        if(closed)
        {
            Hud.Instance.SetMode(Hud.Mode.Default, false);
        }
        return closed;
    }

    protected override void onCoverShown(float alpha, IFadable fadable, object callbackParam)
    {
        // The HUD switches to spellbook mode before the base class handles the shown cover.
        Hud.Instance.SetMode(Hud.Mode.Spellbook, false);
        base.onCoverShown(alpha, fadable, callbackParam);
    }

    protected override void onCoverHidden(float alpha, IFadable fadable, object callbackParam)
    {
        base.onCoverHidden(alpha, fadable, callbackParam);

        if (m_openSpellTreeUIOnClose)
        {
            // The flag and the stored settings are cleared before reopening so a later close does
            // not reopen the tree again.
            m_openSpellTreeUIOnClose = false;
            var settings = m_spellTreeDualWindowUISettingsOnClose; // Temp var to copy
            m_spellTreeDualWindowUISettingsOnClose = new DualWindowUI.Settings(); // Reset to default
            SpellTreeUI.Instance.SpellTreeOpen(settings);
        }
    }

    protected override void onOpened()
    {
        Tutorial tutorial = Tutorial.Instance;
        // The tutorial message is queued only while the spellbook tutorial is not completed and
        // there is at least one spell.
        if (!tutorial.HasCompleted(Tutorial.Id.Spellbook) && m_spells != null && m_spells.Count > 0)
        {
            TutorialMessage.MessageSettings settings;
            settings = new TutorialMessage.MessageSettings();

            // The message position is 2.3 units below the book's origin, converted to screen
            // coordinates through the UI camera.
            const float yOffset = -2.3f;
            Vector3 indicatorWorldPos = transform.position + new Vector3(0, yOffset, 0);
            settings.ScreenPosition = CameraManager.Instance.UICamera.WorldToScreenPoint(indicatorWorldPos);
            settings.Text = tutorial.MessageSpellbook;
            settings.DisablePointer = true;
            tutorial.QueueMessage(Tutorial.Id.Spellbook, settings, TutorialTask.Flag.None);
        }
    }

    protected override void onViewing(BookUIPage leftPage, BookUIPage rightPage)
    {
        if (m_newEffectOnOpenPageIndex != -1)
        {
            SpellbookPage spellPage = null;
            // The effect plays on whichever visible page carries the marked index; if neither
            // does, spellPage stays null and tryAutoEquipSpell logs an error without equipping.
            if (leftPage != null && leftPage.PageIndex == m_newEffectOnOpenPageIndex)
            {
                SpellbookPage leftSpellPage = leftPage as SpellbookPage;
                leftSpellPage.ShowNewSpellEffects();
                spellPage = leftSpellPage;
            }
            else if (rightPage != null && rightPage.PageIndex == m_newEffectOnOpenPageIndex)
            {
                SpellbookPage rightSpellPage = rightPage as SpellbookPage;
                rightSpellPage.ShowNewSpellEffects();
                spellPage = rightSpellPage;
            }
            m_newEffectOnOpenPageIndex = -1; // Show only once

            tryAutoEquipSpell(spellPage);
        }
    }

    private void tryAutoEquipSpell(SpellbookPage spellPage)
    {
        if (spellPage == null)
        {
            Debug.LogError("Invalid spell page");
            return;
        }

        Spell spell = spellPage.Spell;
        if (spell == null)
        {
            Debug.LogError("Invalid spell on page " + spellPage);
            return;
        }

        Actor actor = Subject;
        if (actor != null && actor.Inventories != null)
        {
            ShortcutInventory shortcutInventory = actor.Inventories.GetInventoryById(Inventory.Id.Shortcut) as ShortcutInventory;
            if (shortcutInventory != null && shortcutInventory.InventoryGrid != null)
            {
                // Find a free shortcut slot
                int firstFreeSlot = shortcutInventory.NextFreeSlot(new InventoryLocation(), -1);
                // With no free shortcut slot the spell is not auto-equipped.
                if (firstFreeSlot != -1)
                {
                    InventoryLocation destInvLoc = new InventoryLocation(shortcutInventory, firstFreeSlot);
                    if (destInvLoc.IsValid())
                    {
                        InventorySlot destInvSlot = shortcutInventory.InventoryGrid.GetInventorySlot(destInvLoc.Slot);
                        if (destInvSlot != null)
                        {
                            PackedSpriteEx spellImage = spellPage.GetDraggableSpell(true);
                            if(spellImage != null)
                            {
                                AutoEquipData data = setupAutoEquipData(spellPage, destInvLoc, shortcutInventory, spellImage);

                                // The target is the slot's position shifted by the slot's actor z
                                // offset.
                                Vector3 destination = destInvSlot.transform.position +
                                    new Vector3(0, 0, InventorySlot.ActorZOffset);
                                destination.z = Mathf.Min(spellImage.Trans.position.z, destination.z); // Can only go closer to the camera

                                var tweenSettings = new PositionTween.PositionSettings();
                                tweenSettings.Destination = destination;
                                tweenSettings.Space = PositionTween.Space.Global;
                                tweenSettings.Transform = spellImage.Trans;
                                tweenSettings.TweenSettings.DurationInSeconds = AutoEquipTimeInSeconds;
                                tweenSettings.TweenSettings.Ease = AutoEquipEase;
                                tweenSettings.TweenSettings.OnComplete = m_onAutoEquipAnimComplete;
                                tweenSettings.TweenSettings.OnCompleteParam = data;

                                // The spell's inventory changes only in onAutoEquipAnimComplete,
                                // which receives data through OnCompleteParam.
                                TweenManager.Instance.StartPositionTween(tweenSettings);

                                InputManager.Instance.Enable(false); // Prevent anything else from happening until animation completes
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// State carried from tryAutoEquipSpell to the tween completion callback.
    /// </summary>
    private class AutoEquipData
    {
        public Spell Spell;
        public SpellbookPage SpellPage;
        public InventoryLocation DestInvLoc;
        public PackedSpriteEx SpellImage;
        public ShortcutInventory ShortcutInventory;

        public void Clear()
        {
            Spell = null;
            SpellPage = null;
            DestInvLoc = InventoryLocation.Invalid;
            SpellImage = null;
            ShortcutInventory = null;
        }
    }
    /// <summary>
    /// One instance reused for every auto-equip; setupAutoEquipData overwrites its fields and the
    /// completion callback clears them.
    /// </summary>
    AutoEquipData m_autoEquipData;
    private SpellbookUI.AutoEquipData setupAutoEquipData(SpellbookPage page, InventoryLocation destInvLoc, 
        ShortcutInventory shortcutInventory, PackedSpriteEx spellImage)
    {
        if(m_autoEquipData == null)
        {
            m_autoEquipData = new AutoEquipData();
        }

        m_autoEquipData.Spell = page.Spell;
        m_autoEquipData.SpellPage = page;
        m_autoEquipData.DestInvLoc = destInvLoc;
        m_autoEquipData.SpellImage = spellImage;
        m_autoEquipData.ShortcutInventory = shortcutInventory;

        return m_autoEquipData;
    }

    private void onAutoEquipAnimComplete(Tween tween, object param)
    {
        AutoEquipData data = (AutoEquipData)param;
        // Input is re-enabled first, undoing the Enable(false) from tryAutoEquipSpell.
        InputManager.Instance.Enable(true);

        // Auto equip spells in the left slot of shortcut bar -
        // don't automatically remove items in the left slot since the player may
        // have manually configured their shortcut bar. If the bar is full and the
        // player learns a new spell, they will have to manually remove another
        // spell/item to give the new one room.
        data.Spell.ChangeInventoryLocation(data.DestInvLoc);
        bool equipped = data.Spell.Equip(true, Equipment.EquipOption.None);
        // When equipping succeeds, SkipNextAction is set to false on the spell's outermost
        // container.
        if (equipped)
        {
            data.Spell.GetUltimateContainer().SetStatus(Actor.Status.SkipNextAction, false);
        }

        // The drag image is hidden and the shared data cleared, so it holds no references until
        // the next auto-equip.
        data.SpellPage.HideDragImage();
        data.Clear();
    }
}
