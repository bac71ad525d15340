/*
 * Serves as one panel behind both the backpack and the bag pages of the dual-window UI,
 * registering both pages at creation. ShowPanel picks the backpack or bag grid from the inventory
 * passed in. It binds that grid together with the trash and two transfer grids, then shows or
 * hides the panel. OnViewing queues tutorial hints for steps not yet completed. HighlightActor can
 * switch tabs to reach an item's inventory before highlighting its slot. OpenSpellbook blocks
 * input, then after a short scheduled delay closes this window and opens the spellbook with the
 * same window settings.
 */
using System;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Backpack UI implementation.
/// </summary>
public class BackpackUI : DualWindowPanel, IPrefabSystem
{
	public static DualWindowUI.PageId BackpackPageId = DualWindowUI.PageId.BackpackUI;
	public static DualWindowUI.PageId BagPageId = DualWindowUI.PageId.BagUI;

	public InventoryGrid GridBackpack;
	public InventoryGrid GridBag;
	public InventoryGrid GridTrash;
	public InventoryGrid GridTransferGeneral01;
	public InventoryGrid GridTransferGeneral02;

	public Color ColorGeneral01 = Color.white;
	public Color ColorGeneral02 = Color.white;

	public DualWindowTabStrip.TabCallback OpenSpellbookTabCallback { get { return m_openSpellbookTabCallback; } }
	public static BackpackUI Instance { get { return GameLogicUI.Instance.BackpackUI; } }

	private DualWindowTabStrip.TabCallback m_openSpellbookTabCallback;
	/// <summary>
	/// Set by ShowPanel to the shown inventory's prototype id, or Invalid when hiding;
	/// HighlightActor compares against it to decide whether a tab switch is needed.
	/// </summary>
	private Inventory.Id m_currentInventoryId;


	#region IPrefabSystem Members

	public virtual void OnSystemCreated()
	{
		Validate.Reference(this, GridBackpack);
		Validate.Reference(this, GridBag);
		Validate.Reference(this, GridTrash);
		Validate.Reference(this, GridTransferGeneral01);
		Validate.Reference(this, GridTransferGeneral02);

		// Stored once so OpenSpellbookTabCallback hands out the same delegate instance on every
		// read instead of a new one per method-group conversion.
		m_openSpellbookTabCallback = OpenSpellbook;
		// Both page ids map to this same panel, so ShowPanel, not the registration, decides which
		// grid is visible.
		DualWindowUI.Instance.AddPage(BackpackPageId, this, DualWindowUI.PanelOffsetBag);
		DualWindowUI.Instance.AddPage(BagPageId, this, DualWindowUI.PanelOffsetBag);
	}

	#endregion

	public override void OnViewing()
	{
		base.OnViewing();

		// Check tutorial progress
		Tutorial tutorial = Tutorial.Instance;
		// Each tutorial check is independent, so opening the panel can queue up to three messages
		// at once.
		if (!tutorial.HasCompleted(Tutorial.Id.Inventory))
		{
			var m = new TutorialMessage.MessageSettings();
			m.ScreenPosition = CameraManager.Instance.UIPostCamera.WorldToScreenPoint(BackgroundImage.Trans.position);
			m.Text           = tutorial.MessageInventory;

			tutorial.QueueMessage(Tutorial.Id.Inventory, m, TutorialTask.Flag.None);
		}

		if (!tutorial.HasCompleted(Tutorial.Id.InventoryShortcut))
		{
			var m = new TutorialMessage.MessageSettings();
			m.ScreenPosition = CameraManager.Instance.UIPostCamera.WorldToScreenPoint(ShortcutUI.Instance.GridShortcut.WorldBounds().center);
			m.Text           = tutorial.MessageInventoryShortcut;

			tutorial.QueueMessage(Tutorial.Id.InventoryShortcut, m, TutorialTask.Flag.None);
		}

		if (!tutorial.HasCompleted(Tutorial.Id.SpellbookTab))
		{
			Player player = Player.GetPlayer(Player.Index.One);
			if (player != null)
			{
				// Check for any spells in the inventory
				int spellCount = player.Inventories.GetCountOfClass(ActorManager.Instance.WeaponSpellClass, Inventory.Filter.OnPerson);
				// The spellbook tab hint needs at least one item of the spell class carried on the
				// person and an existing spellbook tab; otherwise nothing is queued and the step
				// stays incomplete.
				if (spellCount > 0)
				{
					UITab tab = DualWindowUI.Instance.GetTabByPageId(DualWindowUI.PageId.SpellbookUI);
					if (tab != null)
					{
						var m = new TutorialMessage.MessageSettings();
						m.ScreenPosition  = CameraManager.Instance.UIPostCamera.WorldToScreenPoint(tab.WorldBounds().center);
						m.Text            = tutorial.MessageSpellbookTab;
						m.DisablePointer  = true;

						tutorial.QueueMessage(Tutorial.Id.SpellbookTab, m, TutorialTask.Flag.None);
					}
				}
			}
		}
	}

	public override void ShowPanel(Actor subject, object param, bool show)
	{
		var player   = subject as Player;
		var inv      = param as Inventory;
		
		m_currentInventoryId = show ? inv.Prototype.Id : Inventory.Id.Invalid;

		InventoryGrid grid;
		// Only the player's General2 inventory selects the bag grid and ColorGeneral02; any other
		// inventory, or a null player, falls to the backpack grid and ColorGeneral01.
		if (player != null && inv == player.Inventories.GetInventoryById(Inventory.Id.General2))
		{
			BackgroundImage.SetColor(ColorGeneral02);
			grid = GridBag;
			GridBackpack.gameObject.SetActive(false);
			GridBag.gameObject.SetActive(true);
		}
		else
		{
			BackgroundImage.SetColor(ColorGeneral01);
			grid = GridBackpack;
			GridBackpack.gameObject.SetActive(true);
			GridBag.gameObject.SetActive(false);
		}

		// Binding happens before activation so the grids have content when shown.
		bindToPlayer(player, inv, grid, show);
		activate(show);
	}

	private void bindToPlayer(Player player, Inventory inventory, InventoryGrid grid, bool bind)
	{
		if (bind)
		{
			// On bind, a null player or missing PlayerInventories logs and returns with no grid
			// bound, yet ShowPanel still calls activate afterwards.
			if (player == null)
			{
				Debug.LogError("No player for bind to inventory ui " + this);
				return;
			}

			if (player.PlayerInventories == null)
			{
				Debug.LogError("Player has no inventory to bind to ui. PLAYER=" + player);
				return;
			}

			grid.Bind(inventory);
			GridTrash.Bind(player.Inventories.GetInventoryById(Inventory.Id.Trash));
			GridTransferGeneral01.Bind(player.Inventories.GetInventoryById(Inventory.Id.TransferGeneral01));
			GridTransferGeneral02.Bind(player.Inventories.GetInventoryById(Inventory.Id.TransferGeneral02));

			// Transfer grid 01 is placed over the backpack tab and 02 over the bag tab, following
			// getInventoryUIPageId.
			initTransferGrid(player, Inventory.Id.General1, GridTransferGeneral01);
			initTransferGrid(player, Inventory.Id.General2, GridTransferGeneral02);
		}
		else
		{
			grid.Unbind();
			GridTrash.Unbind();
			GridTransferGeneral01.Unbind();
			GridTransferGeneral02.Unbind();
		}
	}

	private void initTransferGrid(Player player, Inventory.Id inventoryId, InventoryGrid grid)
	{
		// Try and find the general inventory from this transfer for position
		UITab tab = DualWindowUI.Instance.GetTabByPageId(getInventoryUIPageId(inventoryId));
		if (tab == null)
		{
			Debug.LogError("Unable to find tab in dual window UI for transfer inventory grid " + inventoryId);
		}
		else
		{
			// Placed at the tab image's position, shifted by -0.1 on z.
			grid.transform.position = tab.Image.Trans.position + new Vector3(0.0f, 0.0f, -0.1f);
		}

		// Turn off all background slot images
		for (int i = 0; i < grid.Capacity; ++i)
		{
			InventorySlot slot = grid.GetInventorySlot(i);
			slot.Background.gameObject.SetActive(false);
		}
	}

	private void activate(bool active)
	{
		Show(active);

		// The GameObject is toggled only when its state differs, so the combat display is hidden
		// only on a real transition to active.
		if (gameObject.activeInHierarchy != active)
		{
			gameObject.SetActive(active);
			if (active)
			{
				CombatDisplay.Instance.HideDisplay();
			}
		}
	}

	public void InventoryToggle()
	{
		// Toggles visibility only; no grids are bound or unbound here.
		Show(!IsShown());
	}

	/// <summary>
	/// Gets the DualWindowUI based PageId for a given internal inventory id
	/// </summary>
	/// <param name="inventoryId">Inventory identifier.</param>
	private DualWindowUI.PageId getInventoryUIPageId(Inventory.Id inventoryId)
	{
		// Only General1 and General2 have pages; every other id gives Invalid, which
		// HighlightActor treats as no tab to press.
		if (inventoryId == Inventory.Id.General1)
		{
			return DualWindowUI.PageId.BackpackUI;
		}
		else if (inventoryId == Inventory.Id.General2)
		{
			return DualWindowUI.PageId.BagUI;
		}

		return DualWindowUI.PageId.Invalid;
	}

	/// <summary>
	/// Highlights actor in inventoryGrid if in inventory
	/// <param name="actor">The actor you wish to highlight</param>
	/// </summary>
	public void HighlightActor(Actor actor)
	{
		if (actor == null)
		{
			return;
		}

		if (!IsShown())
		{
			return;
		}

		InventoryLocation loc = actor.InventoryLocation;
		if (!loc.IsValid())
		{
			Debug.LogError("Trying to highlight actor, but it is not in any inventory " + actor);
			return;
		}

		// See if the actor is in the current inventory
		// If not, switch to that inventory
		Inventory.Id inventoryId = loc.Inventory.Prototype.Id;
		// Example: the backpack (General1) is shown and the actor sits in General2, so the BagUI
		// tab is pressed.
		if (inventoryId != m_currentInventoryId)
		{
			DualWindowUI.PageId pageId = getInventoryUIPageId(inventoryId);
			if (pageId != DualWindowUI.PageId.Invalid)
			{
				DualWindowUI.Instance.PressTab(pageId);
			}
		}


		// Now look at the grid to see if this is bound
		InventoryGrid grid = loc.Inventory.InventoryGrid;
		// The grid comes from the actor's inventory, not from this panel's fields.
		if (grid == null)
		{
			// This can happen if the player doesn't have access to this inventory yet
			// In which case there's no need to highlight anyway
			return;
		}

		InventorySlot slot = grid.GetInventorySlot(loc.Slot);
		if (slot == null)
		{
			Debug.LogWarning(string.Format("Trying to highlight actor, but can't get slot. actor={0}, invLoc={1}", actor, loc));
			return;
		}
		
		Actor slotActor = slot.GetBoundActor();
		// The slot must still hold this same actor; a mismatch means the grid and inventory
		// disagree, so nothing is highlighted.
		if (slotActor != actor)
		{
			Debug.LogWarning(
				string.Format("Trying to highlight actor, but slot contain another actor! actor={0}, invLoc={1}, slot={2}, slotActor={3}",
				              actor,
				              loc,
				              slot,
				              slotActor));
			return;
		}

		grid.SetActiveSlot(InventoryGrid.SelectionType.Highlight, loc.Slot, false);
	}

	/// <summary>
	/// Open the spellbook ui
	/// </summary>
	public void OpenSpellbook()
	{
		InputManager.Instance.Enable(false);
		// Input stays disabled for the 0.25 second delay; doOpenSpellbook turns it back on.
		EventScheduler.Instance.AddEvent(TimeSpan.FromSeconds(0.25), null, doOpenSpellbook, null, false);
	}

	private void doOpenSpellbook(object param)
	{
		InputManager.Instance.Enable(true);

		// Settings are read before Close so the spellbook reopens with the window's current
		// settings.
		DualWindowUI.Settings settings = DualWindowUI.Instance.CurrentSettings;
		DualWindowUI.Instance.Close(DualWindowUI.CloseFlag.OpeningNewUI);

		SpellbookUI.Instance.OpenSpellbook(Player.GetPlayer(Player.Index.One), settings, null, false);
	}
}
