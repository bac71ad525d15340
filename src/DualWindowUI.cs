using System.Collections.Generic;
using System.Text;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The window of the player's panels. Its pages (backpack, character, buildables, ...) are docked
/// at two places, the bag side and the scroll side, and one page shows at each; a tab turns its
/// side to another page. While open it takes all input: the Close command cancels an open stack
/// split, else closes the window, and an actor dragged from a slot of a shown grid or of the
/// shortcut bar to an empty slot of one that takes its kind moves there; a stack of more than one
/// item dropped there first asks how many of it go.
/// </summary>
public class DualWindowUI : MonoBehaviour, IInputListener
{
    public enum PageId
    {
        Invalid,
        AvatarUI,
        BackpackUI,
        BagUI,
        BuildableUI,
        EnchantmentShrineUI,
        InnUI,
        SpellbookUI,
    }

    public enum CloseFlag
    {
        None,
        /// <summary>
        /// Another UI opens in its place and sets the HUD itself, so the HUD is left as it is.
        /// </summary>
        OpeningNewUI,
    }

    /// <summary>
    /// A page to offer and what it shows: its subject, and the param handed to its ShowPanel.
    /// </summary>
    public struct PageSettings
    {
        public PageId Id;
        public Actor Subject;
        public object Param;
    }

    /// <summary>
    /// What the window offers: its pages in order; the first page of each side shows on opening.
    /// The default has no pages and opens nothing.
    /// </summary>
    public struct Settings
    {
        public List<PageSettings> Pages;

        public void AddPage(PageId id, Actor subject, object param)
        {
            if (Pages == null)
            {
                Pages = new List<PageSettings>();
            }
            Pages.Add(new PageSettings { Id = id, Subject = subject, Param = param });
        }
    }

    /// <summary>
    /// A registered page: the panel that shows it and where it docks in the window.
    /// </summary>
    public class DockPage
    {
        public PageId Id;
        public DualWindowPanel Window;
        public Vector3 Offset;
    }

    public static readonly Vector3 PanelOffsetBag = new Vector3(4.5f, 0f, 0f);
    public static readonly Vector3 PanelOffsetScroll = new Vector3(-4.5f, 0f, 0f);

    public DualWindowTabStrip TabStrip;
    /// <summary>
    /// The stack split dialog's labels when a dropped stack is split.
    /// </summary>
    public LocalizedText LocSplitOk;
    public LocalizedText LocSplitCancel;

    private List<DockPage> m_pages = new List<DockPage>();
    private Settings m_settings;
    /// <summary>
    /// The page shown on each side.
    /// </summary>
    private List<PageSettings> m_shown = new List<PageSettings>();
    private InventorySlot m_dragSlot;

    /// <summary>
    /// Null when no map's UI is up.
    /// </summary>
    public static DualWindowUI Instance
    {
        get { return (GameLogicUI.Instance != null) ? GameLogicUI.Instance.DualWindowUI : null; }
    }

    /// <summary>
    /// The settings the window was opened with; the default once it is closed.
    /// </summary>
    public Settings CurrentSettings
    {
        get { return m_settings; }
    }

    /// <summary>
    /// Registers the panel for the page, placed at offset in the window and hidden until shown.
    /// One panel may serve several pages.
    /// </summary>
    public void AddPage(PageId pageId, DualWindowPanel window, Vector3 offset)
    {
        m_pages.Add(new DockPage { Id = pageId, Window = window, Offset = offset });
        window.transform.localPosition = offset;
        window.Show(false);
    }

    public DockPage GetPageById(PageId pageId)
    {
        foreach (DockPage page in m_pages)
        {
            if (page.Id == pageId)
            {
                return page;
            }
        }
        return null;
    }

    public UITab GetTabByPageId(PageId pageId)
    {
        return (TabStrip != null) ? TabStrip.GetTab(pageId) : null;
    }

    /// <summary>
    /// Opens the window with the first page of each side shown, closing it first when it is open.
    /// The HUD hides while it is open, and the spellbook tab opens the backpack's spellbook.
    /// False, with an error, for settings with no page.
    /// </summary>
    public bool Open(Settings settings)
    {
        if (settings.Pages == null || settings.Pages.Count == 0)
        {
            Debug.LogError("No pages to open the dual window with");
            return false;
        }
        if (m_settings.Pages != null)
        {
            Close(CloseFlag.OpeningNewUI);
        }

        m_settings = settings;
        gameObject.SetActive(true);
        InputManager.Instance.PushListener(this);
        if (Hud.Instance != null)
        {
            Hud.Instance.SetMode(Hud.Mode.Hidden, false);
        }
        UITab spellbookTab = GetTabByPageId(PageId.SpellbookUI);
        if (spellbookTab != null && GameLogicUI.Instance.BackpackUI != null)
        {
            spellbookTab.Callback = GameLogicUI.Instance.BackpackUI.OpenSpellbookTabCallback;
        }

        foreach (PageSettings page in settings.Pages)
        {
            DockPage dock = GetPageById(page.Id);
            if (dock != null && findShown(dock.Offset) < 0)
            {
                showPage(page);
            }
        }
        return true;
    }

    /// <summary>
    /// Hides the shown pages and closes the window; a window that is not open stays as it is.
    /// </summary>
    public void Close(CloseFlag flag)
    {
        if (m_settings.Pages == null)
        {
            return;
        }
        for (int i = m_shown.Count - 1; i >= 0; i--)
        {
            hidePage(m_shown[i]);
        }
        m_shown.Clear();
        m_settings = new Settings();
        m_dragSlot = null;
        InputManager.Instance.PopListener(this);
        gameObject.SetActive(false);
        if (flag != CloseFlag.OpeningNewUI && Hud.Instance != null)
        {
            Hud.Instance.SetMode(Hud.Mode.Default, false);
        }
        Debug.Log("Closed the dual window");
    }

    /// <summary>
    /// A window destroyed while open, as its map is left, leaves the input stack with it.
    /// </summary>
    void OnDestroy()
    {
        if (m_settings.Pages != null)
        {
            InputManager.Instance.PopListener(this);
        }
    }

    /// <summary>
    /// As though the page's tab was pressed: a tab with a callback runs it; otherwise the page
    /// shows on its side in place of the one there. A page the open window doesn't offer is an
    /// error.
    /// </summary>
    public void PressTab(PageId pageId)
    {
        UITab tab = GetTabByPageId(pageId);
        if (tab != null && tab.Callback != null)
        {
            tab.Callback();
            return;
        }
        int index = (m_settings.Pages != null) ? indexOfPage(m_settings.Pages, pageId) : -1;
        if (index < 0)
        {
            Debug.LogError("The dual window doesn't offer page " + pageId);
            return;
        }
        if (indexOfPage(m_shown, pageId) < 0)
        {
            showPage(m_settings.Pages[index]);
        }
    }

    public InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
    {
        switch (inputEvent.Action)
        {
            case InputEvent.EventAction.Command:
                if (inputEvent.Data[0].CommandId == Command.Id.Close)
                {
                    if (StackSplitUI.Instance.gameObject.activeSelf)
                    {
                        StackSplitUI.Instance.OnCancel();
                    }
                    else
                    {
                        Close(CloseFlag.None);
                    }
                }
                break;
            case InputEvent.EventAction.Press:
                m_dragSlot = StackSplitUI.Instance.gameObject.activeSelf ? null : findSlot(inputEvent.ScreenPosition, out _);
                break;
            case InputEvent.EventAction.Release:
                InventoryGrid grid;
                InventorySlot slot = findSlot(inputEvent.ScreenPosition, out grid);
                Actor dragged = (m_dragSlot != null && slot != null) ? m_dragSlot.GetBoundActor() : null;
                if (dragged is Item && slot != m_dragSlot && slot.GetBoundActor() == null && grid.BoundInventory.Takes(dragged) && dragged.Properties.GetInt(Property.Quantity) > 1)
                {
                    showStackSplit((Item)dragged, grid, slot, inputEvent.ScreenPosition);
                }
                else if (dragged != null)
                {
                    grid.MoveActorToSlot(dragged, slot);
                }
                m_dragSlot = null;
                break;
            case InputEvent.EventAction.Tap:
            case InputEvent.EventAction.ReleaseOff:
                m_dragSlot = null;
                break;
        }
        // Every event is consumed, so nothing beneath the window gets input while it is open.
        return InputEvent.EventResult.Consumed;
    }

    /// <summary>
    /// Asks how many of the stack go to the slot, starting at half of it, with OK under the point
    /// it was dropped at.
    /// </summary>
    private void showStackSplit(Item stack, InventoryGrid grid, InventorySlot slot, Vector3 screenPosition)
    {
        int quantity = stack.Properties.GetInt(Property.Quantity);
        StackSplitUI.Settings settings = new StackSplitUI.Settings();
        settings.Item = stack;
        settings.QuantityInitial = quantity / 2;
        settings.InventoryLocation = new InventoryLocation(grid.BoundInventory, grid.IndexOf(slot));
        settings.ScreenPosition = screenPosition;
        settings.OkLabel = LocSplitOk.Translate();
        settings.OkCallback = onStackSplit;
        settings.CancelLabel = LocSplitCancel.Translate();
        settings.CancelCallback = onStackSplitCancel;
        StackSplitUI.Instance.Show(settings);
        Debug.LogFormat("Splitting {0} x{1}", stack.TranslateDisplayName(), quantity);
    }

    /// <summary>
    /// The quantity chosen goes to the slot: the whole stack, or a new stack of the item's prefab
    /// and rank taken off it.
    /// </summary>
    private static void onStackSplit(Item item, int quantity, InventoryLocation invLoc, object param)
    {
        InventoryGrid grid = invLoc.Inventory.InventoryGrid;
        if (grid.GetInventorySlot(invLoc.Slot).GetBoundActor() != null)
        {
            return;
        }
        int left = item.Properties.GetInt(Property.Quantity) - quantity;
        Actor moved = item;
        if (left > 0)
        {
            ActorSpec spec = new ActorSpec(item.ParentPrefab);
            spec.Rank = item.GetRankBase();
            moved = MapBase.Instance.CreateActor(spec);
            moved.Properties.SetInt(Property.Quantity, quantity);
            item.Properties.SetInt(Property.Quantity, left);
        }
        grid.MoveActorToSlot(moved, grid.GetInventorySlot(invLoc.Slot));
        Debug.LogFormat("Moved {0} x{1} to {2} slot {3}, {4} left", item.TranslateDisplayName(), quantity, invLoc.Inventory.Prototype.Id, invLoc.Slot, left);
    }

    private static void onStackSplitCancel(Item item, object param)
    {
        Debug.LogFormat("Kept {0} x{1}", item.TranslateDisplayName(), item.Properties.GetInt(Property.Quantity));
    }

    private int findShown(Vector3 offset)
    {
        for (int i = 0; i < m_shown.Count; i++)
        {
            if (GetPageById(m_shown[i].Id).Offset == offset)
            {
                return i;
            }
        }
        return -1;
    }

    private static int indexOfPage(List<PageSettings> pages, PageId pageId)
    {
        for (int i = 0; i < pages.Count; i++)
        {
            if (pages[i].Id == pageId)
            {
                return i;
            }
        }
        return -1;
    }

    private void showPage(PageSettings page)
    {
        DockPage dock = GetPageById(page.Id);
        if (dock == null)
        {
            Debug.LogError("No panel for page " + page.Id);
            return;
        }
        int index = findShown(dock.Offset);
        if (index >= 0)
        {
            hidePage(m_shown[index]);
            m_shown.RemoveAt(index);
        }
        m_shown.Add(page);
        dock.Window.ShowPanel(page.Subject, page.Param, true);
        dock.Window.OnViewing();
        Debug.Log(describe(page.Id, dock.Window));
    }

    private void hidePage(PageSettings page)
    {
        GetPageById(page.Id).Window.ShowPanel(page.Subject, page.Param, false);
    }

    /// <summary>
    /// The slot under the screen point in a grid shown in the window or in the shortcut bar, or
    /// null.
    /// </summary>
    private InventorySlot findSlot(Vector3 screenPoint, out InventoryGrid grid)
    {
        List<InventoryGrid> grids = new List<InventoryGrid>(GetComponentsInChildren<InventoryGrid>());
        if (ShortcutUI.Instance != null)
        {
            grids.Add(ShortcutUI.Instance.GridShortcut);
        }
        foreach (InventoryGrid shownGrid in grids)
        {
            InventorySlot slot = shownGrid.FindSlot(CameraManager.Instance.UICamera, screenPoint);
            if (slot != null)
            {
                grid = shownGrid;
                return slot;
            }
        }
        grid = null;
        return null;
    }

    /// <summary>
    /// The page and what its shown grids hold, as the log shows it: "BackpackUI: General1 [Potion]".
    /// </summary>
    private static string describe(PageId pageId, DualWindowPanel window)
    {
        StringBuilder text = new StringBuilder(pageId.ToString()).Append(':');
        foreach (InventoryGrid grid in window.GetComponentsInChildren<InventoryGrid>())
        {
            if (grid.BoundInventory == null)
            {
                continue;
            }
            List<string> names = new List<string>();
            foreach (Actor actor in grid.BoundInventory.EnumerateActors())
            {
                int quantity = actor.Properties.GetInt(Property.Quantity);
                names.Add((quantity > 1) ? actor.TranslateDisplayName() + " x" + quantity : actor.TranslateDisplayName());
            }
            text.AppendFormat(" {0} [{1}]", grid.BoundInventory.Prototype.Id, string.Join(", ", names));
        }
        return text.ToString();
    }
}
