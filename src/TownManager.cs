/*
 * Runs the town game mode. When play begins it prepares the player and the map. It turns taps on
 * buildings into unread dialog or a ring menu, keeps each area of the area map in step with the
 * storyline, and plays town cinematics one at a time. Dialogs come back through a cached delegate
 * to chain further unread dialog. SetMap must supply the area map before any area method runs. The
 * cinematic queue disables input while its head is running and enables it again once that head
 * completes.
 */
using System;
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

public class TownManager : GameModeManager
{
	public StoryState StoryStateTownIntroAvailablePrefab;
	public InteractIndicator InteractIndicatorPrefab;
	public ContextMenu ManageStructurePrefab;
	public TownCinematics TownCinematics;
	public SpriteTextEx GlyphTextPrefab;
	public Spell FirstSpellPrefab;

	/// <summary>
	/// Assigned once in InitializeGameMode, so every dialog chains back through the same delegate
	/// instance.
	/// </summary>
	private DialogManager.ChainedDialogCallback m_getNextUnreadDialog;
	private ContextMenu.MenuOnCloseDelegate m_onRingMenuClosed;
	private AreaMap m_areaMap;

	public LocalizedText LocEndOfAlphaFeedback;
	public LocalizedText LocEndOfAlpha;
	public Sound SoundAreaUnlocked;

	public ControlAudio BuildableControlAudio;
	public Color ColorBuildableMouseOver = Color.red;
	public Color ColorProgressGemNotReady = Color.yellow;
	public Color ColorProgressGemReady = Color.cyan;
	public Color ColorProgressGemComplete = Color.green;
	public float BuildableInteractMoveInSeconds = 0.5f;
	public Tween.Ease BuildableInteractMoveEase = Tween.Ease.ExpoOut;

	/// <summary>
	/// Acts as a first-in, first-out queue in which only index 0 may be running.
	/// </summary>
	private List<RunningCinematic> m_townCinematics = new List<RunningCinematic>();

	public AreaMap AreaMap
	{
		get { return m_areaMap; }
	}

	public static TownManager Instance
	{
		// Gives null whenever there is no GameLogicManager or the active mode is not the town.
		get { return ((GameLogicManager.Instance != null) ? GameLogicManager.Instance.GameModeManager as TownManager : null); }
	}

	public override void InitializeGameMode()
	{
		m_getNextUnreadDialog = getNextUnreadDialog;
		m_onRingMenuClosed = onRingMenuClosed;
		base.InitializeGameMode();

		// Registers the fallback menu that OpenRingMenu pushes when a buildable has no menu of its
		// own.
		ContextMenuManager.Instance.AddMenu(ManageStructurePrefab);
	}

	public void SetMap(AreaMap areaMap)
	{
		m_areaMap = areaMap;
	}

	/// <summary>
	/// Serves both the first dialog and each chained follow-up. It returns Dialog.Settings.Invalid
	/// when there is no buildable, no first player or no matching unread dialog. Chained calls also
	/// limit the search to chain-allowed dialog.
	/// </summary>
	private Dialog.Settings getNextUnreadDialog(object buildableAsObject, bool chainAllowedDialogOnly)
	{
		Buildable buildable = buildableAsObject as Buildable;
		if (buildable == null)
			return Dialog.Settings.Invalid;

		Player player = Player.GetPlayer(Player.Index.One);
		if (player == null)
			return Dialog.Settings.Invalid;

		DialogPrototype.SearchFlag searchFlag = DialogPrototype.SearchFlag.UnreadOnly;
		if (chainAllowedDialogOnly)
			searchFlag |= DialogPrototype.SearchFlag.ChainAllowedOnly;
		DialogPrototype dialogPrototype = buildable.GetInteractDialog(player, searchFlag);
		if (dialogPrototype != null)
		{
			Dialog.Settings settings = buildable.CreateDialogSettings(dialogPrototype);
			// Pointing the settings back at this method lets the dialog ask for the next unread
			// dialog of the same buildable.
			settings.GetChainedDialogCallback = m_getNextUnreadDialog;
			settings.GetChainedDialogParam = buildable;

			// Special Case: On first interact, autointeract (only do when full dialog is read, not in chained situation).
			if (buildable != null)
			{
				QuestPrototype questPrototype;
				// Because && binds tighter than ||, a quest-giving dialog always auto-interacts,
				// while a story-state dialog does so only before the buildable's first
				// interaction.
				if (QuestManager.Instance.IsDialogQuestGiver(dialogPrototype, out questPrototype) || Storyline.Instance.IsStateDialog(dialogPrototype) && buildable.HasInteracted() == false)
					settings.AutoInteractBuildableWhenComplete = buildable;
			}

			return settings;
		}

		return Dialog.Settings.Invalid;
	}

	/// <summary>
	/// Returns true only when a dialog UI was actually started.
	/// </summary>
	private bool startUnreadDialog(Player player, Buildable buildable)
	{
		if (player == null || buildable == null)
			return false;

		Dialog.Settings settings = getNextUnreadDialog(buildable, false);
		if (settings.IsValid)
		{
			DialogUI dialogUI = settings.Start();
			return (dialogUI != null);
		}
		return false;
	}

	/// <summary>
	/// Returns true only when a menu was pushed. The steps run in order: quests may veto, an unread
	/// dialog pre-empts the menu and returns false, OnTap may stop it unless skipped, and
	/// ForceNoInteract blocks it. A subject with no Buildable never gets a menu.
	/// </summary>
	public bool OpenRingMenu(Player player, Actor subject, bool callBuildableOnTap = true)
	{
		if (player == null || subject == null)
			return false;

		Vector3 screenPosition = subject.ScreenBounds(CameraManager.Instance.MainCamera).center;

		ContextMenu.Context menuContext = new ContextMenu.Context();
		menuContext.Player = player;
		menuContext.ScreenPosition = screenPosition;
		menuContext.OnClosedCallback = m_onRingMenuClosed;

		// To open the menu we need a target
		Buildable targetBuildable = subject.Buildable;
		if (targetBuildable != null)
		{
			// Let quests veto this interaction
			Quest.Query query = new Quest.Query(Quest.Query.Id.CanOpenBuildableMenu, player, targetBuildable.Actor);
			Quest.Query.Result queryResult = player.Quests.SendQuery(query);
			if (queryResult.IsRejected)
				return false;

			// Alert if this building has an unread dialog
			if (startUnreadDialog(player, targetBuildable))
				return false;

			// When OnTap is skipped, the menu goes ahead as if OnTap had returned Continue.
			Buildable.MenuStatus menuResult = Buildable.MenuStatus.Continue;
			if (callBuildableOnTap)
				menuResult = targetBuildable.OnTap(player);

			if (menuResult == Buildable.MenuStatus.Continue && targetBuildable.ForceNoInteract == false)
			{
				menuContext.Target = targetBuildable.Actor;
				// A buildable's own menu wins over ManageStructurePrefab; if neither is set,
				// nothing opens.
				ContextMenu menuPrefab = (targetBuildable.InteractMenuPrefab != null) ? targetBuildable.InteractMenuPrefab : ManageStructurePrefab;
				if (menuPrefab != null)
					return (ContextMenuManager.Instance.PushMenu(menuPrefab, menuContext) != null);
			}

			return false;
		}

		return false;
	}

	private void onRingMenuClosed(ContextMenu menuInstance)
	{

	}

	private void debugAutoAdvanceToTownIntroAvailable(Player player)
	{
		if (StoryStateTownIntroAvailablePrefab != null)
		{
			Storyline.Instance.DebugAdvanceDirectlyToState(StoryStateTownIntroAvailablePrefab, player);
		}
	}

	/// <summary>
	/// Grants the first spell and the minimum rank before the base setup. Per-buildable OnBeginPlay
	/// calls come only after town quests, area unlocks, followers and inventories have been
	/// handled, and the storyline hears of the rank last.
	/// </summary>
	public override void OnBeginPlay(MapBase map, Player player)
	{
		// The spell is granted only if missing, and its requirements and spell point cost are
		// bypassed.
		if (FirstSpellPrefab != null && player.GetSpell(FirstSpellPrefab) == null)
		{
			Actor.AcquireSpellOption options = Actor.AcquireSpellOption.IgnoreRequirements | Actor.AcquireSpellOption.IgnoreSpellpoints;
			player.AcquireSpell(FirstSpellPrefab, options);
		}

		// Temp force players to level 2 so they can acquire and easily level up spells without grinding
		while(player.GetRankBase() < 2)
			player.LevelUp();

		// Always start a new game in the town
		base.OnBeginPlay(map, player);

		// The world camera starts over the middle of the scene at CameraZoom.
		PlaceWorldCamera(map.SceneWorldBounds.center.x, map.SceneWorldBounds.center.y);

		// Destroy any quests triggered in the town. These will show up next time the building is interacted with
		player.Quests.CompleteTownTriggeredQuests();
		player.Quests.CloseTownTriggeredQuests();
		player.Quests.DestroyExternal();

		// Look at all our current AreaKeys in our inventory
		UnlockNewAreas(player, false);

		// Force all followers to return to the roster
		Inventory followers = player.GetInventoryById(Inventory.Id.Followers);
		if(followers != null)
		{
			foreach(Actor actor in followers.EnumerateActors())
			{
				Follower follower = actor as Follower;
				if (follower != null && follower.Recruitable == true)
					follower.ReturnToRoster();
			}
		}

		// Destroy stuff in inventories that should be destroyed when entering town
		for (int index = 0; index < player.Inventories.NumInventories; ++index)
		{
			Inventory inventory = player.Inventories.GetInventoryByIndex(index);
			// Each inventory's prototype decides whether its contents are destroyed on entering
			// town.
			if (inventory != null && inventory.Prototype.DestroyContentsInTown)
				inventory.DestroyContents();
		}

		debugAutoAdvanceToTownIntroAvailable(player);

		// Call all buildable OnBeginPlay's
		foreach (Actor actor in map.EnumerateActors())
		{
			Buildable buildable = actor.Buildable;
			if (buildable != null)
				buildable.OnBeginPlay(player);
			// Every actor refreshes its interact indicator, whether or not it has a buildable.
			actor.UpdateInteractIndicator();
		}

		Storyline.Instance.OnPlayerRankGained(player);
	}

	private void onGiveFeedback(object callbackData)
	{
		BugUI.Instance.Show(true);
	}

	/// <summary>
	/// Invoked by the town's feedback button: opens the feedback form.
	/// </summary>
	public void OnGiveFeedback()
	{
		onGiveFeedback(null);
	}

	/// <summary>
	/// Unlocks the area of each AreaKey held in the player's AreaKey inventory, either when that
	/// key unlocks on entering town or for every key when force is set. It reaches m_areaMap, so
	/// SetMap must have run first.
	/// </summary>
	public void UnlockNewAreas(Player player, bool force)
	{
		if (player == null)
			return;

		Inventory inventory = player.Inventories.GetInventoryById(Inventory.Id.AreaKey);
		if (inventory == null)
			return;

		// Look at all our current AreaKeys in our inventory
		foreach (Actor actor in inventory.EnumerateActors())
		{
			AreaKey areaKey = actor.GetComponent<AreaKey>();
			if (areaKey != null)
			{
				if (areaKey.UnlockWhenEnteringTown || force)
					m_areaMap.AreaLayout.UnlockArea(areaKey.AreaId);
			}
		}
	}

	/// <summary>
	/// Appends to the queue and starts it if idle. The same cinematic and id pair is rejected while
	/// it is queued, but one cinematic may be queued under different ids.
	/// </summary>
	public void QueueTownCinematic(ITownCinematic cinematic, TownCinematic.Id cinematicId)
	{
		if (cinematic == null)
		{
			Debug.LogError("Invalid cinematic");
			return;
		}

		for (int index = 0; index < m_townCinematics.Count; ++index)
		{
			RunningCinematic running = m_townCinematics[index];
			if (running.Cinematic == cinematic && running.CinematicId == cinematicId)
			{
				Debug.LogErrorFormat("Cinematic {0} is already in queue for id {1}", cinematic, cinematicId);
				return;
			}
		}

		RunningCinematic newCinematic = new RunningCinematic();
		newCinematic.Cinematic = cinematic;
		newCinematic.CinematicId = cinematicId;
		m_townCinematics.Add(newCinematic);

		processCinematicQueue();
	}

	/// <summary>
	/// Only the head of the queue may complete; any other call is logged and ignored. Input is
	/// enabled again before the next head starts, and that head disables it again if it runs.
	/// </summary>
	public void CompleteTownCinematic(ITownCinematic cinematic, TownCinematic.Id cinematicId)
	{
		RunningCinematic head = (m_townCinematics.Count > 0) ? m_townCinematics[0] : null;
		if (head == null || head.Cinematic != cinematic || head.CinematicId != cinematicId)
		{
			Debug.LogErrorFormat("Cinematic {0} with id {1} is not the head of queue, the head is {2}", cinematic, cinematicId, head);
			return;
		}

		m_townCinematics.RemoveAt(0);
		InputManager.Instance.Enable(true);
		processCinematicQueue();
	}

	/// <summary>
	/// Starts the head unless it is already running. A head whose BeginCinematic does not report
	/// Running is dropped and the next is tried, so with queue [A, B] where A declines, B starts in
	/// the same call.
	/// </summary>
	private void processCinematicQueue()
	{
		if (m_townCinematics.Count > 0)
		{
			RunningCinematic currentCinematic = m_townCinematics[0];
			if (currentCinematic.State == TownCinematic.State.Running)
				return;

			currentCinematic.State = currentCinematic.Cinematic.BeginCinematic(currentCinematic.CinematicId);
			if (currentCinematic.State != TownCinematic.State.Running)
			{
				m_townCinematics.RemoveAt(0);
				processCinematicQueue();
			}
			else
			{
				InputManager.Instance.Enable(false);
			}
		}
	}

	/// <summary>
	/// Shows the travel gate hint once. The tutorial is marked complete as soon as the message is
	/// spoken, and nothing happens while no destination is valid.
	/// </summary>
	public void TryTravelTutorial()
	{
		Tutorial tutorial = Tutorial.Instance;
		if (tutorial.HasCompleted(Tutorial.Id.TravelGate) == false && m_areaMap != null)
		{
			TravelGate travelGate = MapBase.Instance.TownTravelGate;
			if (travelGate != null && travelGate.IsAnyDestinationValid())
			{
				travelGate.Actor.SpeakNotLocalized(tutorial.MessageTravelGate.Translate(LocalizedText.TranslateFlag.ClickVerb));
				tutorial.Complete(Tutorial.Id.TravelGate);
			}
		}
	}

	public override void OnMapReady(MapBase map, Player player)
	{
		base.OnMapReady(map, player);

		// Update all the areas with the current state of the world
		SyncStoryProgress(player);
	}

	/// <summary>
	/// Depends on SetMap having run; null slots in the area list are skipped.
	/// </summary>
	public void SyncStoryProgress(Player player, bool includeGlyph = true)
	{
		for (int index = 0; index < m_areaMap.AreaLayout.Areas.Count; ++index)
		{
			Area area = m_areaMap.AreaLayout.Areas[index];
			if (area != null)
				area.SyncProgress(player, includeGlyph);
		}
	}

	/// <summary>
	/// Every area hears of the new state before the intro cinematic is queued.
	/// </summary>
	public void OnStorylineAdvance(Player player, StoryState storyStatePrefab)
	{
		if (player == null)
		{
			Debug.LogError("Expected player");
			return;
		}

		if (storyStatePrefab == null)
		{
			Debug.LogError("Expected story state prefab");
			return;
		}

		for (int index = 0; index < m_areaMap.AreaLayout.Areas.Count; ++index)
		{
			Area area = m_areaMap.AreaLayout.Areas[index];
			if (area != null)
				area.OnStorylineAdvance(player, storyStatePrefab);
		}
		// Reaching the intro's state plays the town intro.
		if (storyStatePrefab == StoryStateTownIntroAvailablePrefab && TownCinematics != null)
			QueueTownCinematic(TownCinematics, TownCinematic.Id.TownIntro);
	}

	private class RunningCinematic
	{
		public ITownCinematic Cinematic;
		public TownCinematic.Id CinematicId;
		/// <summary>
		/// Set from BeginCinematic by processCinematicQueue and checked there so that the head is
		/// not begun twice.
		/// </summary>
		public TownCinematic.State State;

		public override string ToString()
		{
			return string.Format("Cinematic={0}, Id={1}", Cinematic, CinematicId);
		}
	}
}
