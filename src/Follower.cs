/*
 * Drives a player-owned companion: each turn it takes actions from its own command stack before
 * falling back to the base agent logic. It also keeps a roster timestamp, which
 * RecoveryTimeRemaining measures against a fixed twenty-minute recovery period. In story mode, a
 * death either adds a ghost-form modifier and leaves the follower at 1 health, or, for recruitable
 * followers, fades it out and moves it back to the player's roster inventory, which resets the
 * timestamp. Departing through a gateway speaks an optional quip and finishes in a dialog-dismiss
 * callback. Transfer saves the timestamp, dead status, recovery flag and chosen name, each gated
 * by save version.
 */
using System;
using AssemblyCSharp;
using UnityEngine;

public class Follower : Agent
{
	public Actor.Gender FollowerGender;
	public LootTable StartingEquipment;
	public QuipSet QuipSetPrefab;
	/// <summary>
	/// Built in OnActorCreated and returned by CommandStack, which doGenerateAction reads every
	/// turn, so that call has to come first.
	/// </summary>
	private AssemblyCSharp.CommandStack m_commandStack;
	/// <summary>
	/// Set from the actor's Combat component when it is a CombatFollower; it is null otherwise, and
	/// OnInventoryChanged then skips forwarding.
	/// </summary>
	private CombatFollower m_combatFollower;
	public bool GhostOnDie;
	public bool HealedByPartyConsumables;
	public bool AutoPickupAllowed;
	public bool Recruitable;
	public DialogPrototype RecruitFindDialog;
	public DialogPrototype RecruitMoreDialog;
	/// <summary>
	/// Delegates are created once in Awake, so the same instances are handed to the dialog and fade
	/// systems on every use.
	/// </summary>
	private DialogManager.DismissDialogCallback m_onDismissFollowerDepartDialog;
	private FadableManager.AlphaCallback m_onDieFadeOutComplete;
	/// <summary>
	/// Length of the roster recovery; MakeReadyNow backdates the roster time by exactly this
	/// amount.
	/// </summary>
	private static TimeSpan s_recoveryTime = TimeSpan.FromMinutes(20.0);
	public override AssemblyCSharp.CommandStack CommandStack
	{
		get
		{
			return m_commandStack;
		}
	}
	/// <summary>
	/// For example, a follower added to the roster 5 minutes ago has 15 minutes remaining; one
	/// added 25 minutes ago is already past its recovered time and gets zero.
	/// </summary>
	public TimeSpan RecoveryTimeRemaining
	{
		get
		{
			DateTime now = DateTime.Now;
			DateTime recoveredTime = m_addedToRosterTime + s_recoveryTime;
			if (recoveredTime < now)
			{
				return TimeSpan.Zero;
			}
			return recoveredTime - now;
		}
	}
	/// <summary>
	/// When true, inventory moves adjust the Invulnerable counter: it is decremented on entering an
	/// inventory and incremented on leaving one, so the two calls must stay paired.
	/// </summary>
	public bool VulnerableInInventory = true;
	/// <summary>
	/// Set when a recruitable follower dies in story mode; the next town map load restarts the
	/// recovery clock and clears this flag.
	/// </summary>
	protected bool m_restartRecoveryOnTownLoad;
	/// <summary>
	/// Start of the recovery period: set on creation, on return to the roster and on town load
	/// after a death, and backdated by MakeReadyNow.
	/// </summary>
	protected DateTime m_addedToRosterTime;
	/// <summary>
	/// Name picked by ChooseName; it is null until then, and once set ChooseName refuses to replace
	/// it.
	/// </summary>
	private SavedLocalizedText m_selectedName;
	public virtual bool IsPet
	{
		get
		{
			return false;
		}
	}
	public SavedLocalizedText SelectedName
	{
		get
		{
			return m_selectedName;
		}
	}
	public override void Awake()
	{
		base.Awake();
		m_onDismissFollowerDepartDialog = new DialogManager.DismissDialogCallback(onDismissFollowerDepartDialog);
		m_onDieFadeOutComplete = new FadableManager.AlphaCallback(onDieFadeOutComplete);
	}
	public override void OnCreate()
	{
		base.OnCreate();
		m_addedToRosterTime = DateTime.Now;
	}
	/// <summary>
	/// Also raises this actor's action priority to the followers level.
	/// </summary>
	public virtual void OnActorCreated(Actor actor)
	{
		m_commandStack = new AssemblyCSharp.CommandStack(actor);
		if (m_commandStack == null)
		{
			Debug.LogError("Follow has no command stack component " + this);
		}
		m_combatFollower = (actor.Combat as CombatFollower);
		ChangeActionPriority(Actor.Priority.Followers);
	}
	public override void OnReady(bool wasLoadedFromArchive)
	{
		base.OnReady(wasLoadedFromArchive);
		// Starting loot is granted only on fresh creation, so reloading a save does not grant it
		// again.
		if (!wasLoadedFromArchive && StartingEquipment != null)
		{
			GiveLoot(StartingEquipment, 0, LootEval.Option.None);
		}
	}
	public override void OnAddedToInventory(InventoryLocation invLoc)
	{
		base.OnAddedToInventory(invLoc);
		ChangeRevealTrigger(Actor.RevealTrigger.Intrinsic, -1);
		// A failed counter change is only logged; the inventory move still goes ahead.
		if (VulnerableInInventory && !Properties.Decrement(Property.Invulnerable, default(PropertyParam), default(PropertyParam)))
		{
			Debug.LogErrorFormat("Error decrementing invulnerable for follower {0}", this);
		}
	}
	public override void OnRemovedFromInventory(InventoryLocation prevInvLoc)
	{
		if (VulnerableInInventory && !Properties.Increment(Property.Invulnerable, default(PropertyParam), default(PropertyParam)))
		{
			Debug.LogErrorFormat("Error incrementing invulnerable for follower {0}", this);
		}
		base.OnRemovedFromInventory(prevInvLoc);
	}
	public override void OnInventoryChanged(Actor changedActor, Actor.InventoryChange context)
	{
		base.OnInventoryChanged(changedActor, context);
		if (m_combatFollower != null)
		{
			m_combatFollower.OnItemInventoryChanged(changedActor, context);
		}
	}
	public override TurnAction doGenerateAction()
	{
		// Commands queued on the follower's own stack take precedence; the base agent decides only
		// when the stack yields no action.
		TurnAction turnAction = CommandStack.GenerateAction();
		if (turnAction != null)
		{
			return turnAction;
		}
		return base.doGenerateAction();
	}
	public bool SayQuip(QuipSet.QuipId id, bool blocking = false)
	{
		// Returns false when no quip set is assigned, and otherwise whatever QuipSet.Say reports.
		return QuipSetPrefab != null && QuipSetPrefab.Say(this, id, blocking);
	}
	/// <summary>
	/// Adds or removes the ghost-form modifier. Each guard logs and returns false before changing
	/// anything, and turning the form on also sets health to 1.
	/// </summary>
	private bool ghostForm(bool doEffects, bool ghostFormActive)
	{
		CombatManager combatManager = CombatManager.Instance;
		if (ghostFormActive)
		{
			if (IsGhost)
			{
				Debug.LogErrorFormat("Tried to double set ghost form for {0}", this);
				return false;
			}
			ModifierCollection modifiers = GetModifiers(true);
			if (modifiers == null)
			{
				Debug.LogErrorFormat("No modifier collection for {0} to enable ghost form", this);
				return false;
			}
			int durationInTurnsDefault = combatManager.GhostFormModPrototype.DurationInTurnsDefault;
			Modifier modifier = modifiers.AddModifier(combatManager.GhostFormModPrototype, this, durationInTurnsDefault);
			if (modifier == null)
			{
				Debug.LogErrorFormat("Error adding ghost form modifier to {0}", this);
				return false;
			}
			Properties.SetFloat(Property.Health, 1f, default(PropertyParam), default(PropertyParam));
		}
		else
		{
			if (!IsGhost)
			{
				Debug.LogErrorFormat("Trying to turn off ghost form, but actor {0} is not a ghost", this);
				return false;
			}
			ModifierCollection modifiers = GetModifiers(false);
			if (modifiers == null)
			{
				Debug.LogErrorFormat("No modifier collection for {0} when removing ghost form", this);
				return false;
			}
			Modifier modifier = modifiers.GetModifier(Id, combatManager.GhostFormModPrototype);
			if (modifier == null)
			{
				Debug.LogErrorFormat("Ghost form modifier not found on actor {0} when disabling ghost form", this);
				return false;
			}
			modifier.DestroyModifier();
		}
		return true;
	}
	public override bool IsForcedMovementAllowed()
	{
		Actor ultimateOwner = GetUltimateOwner();
		// Forced movement is allowed only when the top-level owner is a player and the base rules
		// also allow it.
		return (ultimateOwner as Player) != null && base.IsForcedMovementAllowed();
	}
	public override bool Transfer(Archive archive)
	{
		if (!base.Transfer(archive))
		{
			return false;
		}
		// Each group is transferred only for archives at or above its version, so older saves
		// leave these fields untouched here; Pet handles the recruit fields for older versions.
		if (archive.Version >= SaveGameVersion.FollowerRecruits)
		{
			archive.TransferDateTime(ref m_addedToRosterTime);
			// Dead status travels through a local. On save it writes the current status; on load
			// the archive overwrites the local and SetStatus applies it.
			bool isDead = TestStatus(Actor.Status.Dead);
			archive.TransferBool(ref isDead);
			SetStatus(Actor.Status.Dead, isDead);
			archive.TransferBool(ref m_restartRecoveryOnTownLoad);
		}
		if (archive.Version >= SaveGameVersion.RandomFollowerNames)
		{
			// A presence flag comes before the prefab reference, so a follower without a name
			// stores only false; a reference that cannot be resolved fails the whole transfer.
			bool hasSelectedName = m_selectedName != null;
			archive.TransferBool(ref hasSelectedName);
			if (hasSelectedName && !archive.TransferPrefabReference<SavedLocalizedText>(ref m_selectedName, true))
			{
				Debug.LogErrorFormat("Unable to resolve NPC selected name prefab reference");
				return false;
			}
		}
		return true;
	}
	public override void OnPropertyChanged(PropertyChange change)
	{
		base.OnPropertyChanged(change);
	}
	public override bool IsAlive()
	{
		// A ghost counts as not alive, whatever the base actor reports.
		return !IsGhost && base.IsAlive();
	}
	public override bool CanAutoPickupNearby()
	{
		// Requires both the prefab flag and a player as the top-level owner.
		if (!AutoPickupAllowed)
		{
			return false;
		}
		Player player = GetUltimateOwner() as Player;
		return player != null;
	}
	public override void OnPickupAnimationComplete()
	{
		base.OnPickupAnimationComplete();
		// After a pickup, carried items of the auto-pickup class move to the owning player
		// wherever a pickup location is found; items without room stay with the follower.
		if (Inventories != null)
		{
			Player player = GetUltimateOwner() as Player;
			if (player != null)
			{
				ActorClass autoPickupClass = ActorManager.Instance.AutoPickupClass;
				foreach (Actor actor in Inventories.EnumerateActors(InventoryCollection.EnumerateOption.OnPersonInventories, Inventory.EnumerateOption.None, null))
				{
					if (actor.IsA(autoPickupClass))
					{
						InventoryLocation inventoryLocation = player.Inventories.FindPickupLocation(actor, Inventory.FindLocationOption.IsPickupOperation, default(InventoryLocation));
						if (inventoryLocation.IsValid())
						{
							actor.ChangeInventoryLocation(inventoryLocation);
						}
					}
				}
			}
		}
	}
	public bool Depart(Gateway exit)
	{
		if (exit == null)
		{
			Debug.LogErrorFormat("No exit for follower {0} depart", this);
			return false;
		}
		Player ownerPlayer = GetOwnerPlayer();
		if (ownerPlayer == null)
		{
			Debug.LogErrorFormat("Follower {0} has no owning player", this);
			return false;
		}
		// A follower that is not fully visible is first moved to the player's coordinate before it
		// speaks.
		if (!IsFullyVisible())
		{
			TeleportTo(ownerPlayer.Coord);
		}
		// With a depart quip, the rest of the departure waits until the speech is dismissed;
		// without one, it runs at once with the same gateway argument.
		LocalizedText departText = (QuipSetPrefab != null) ? QuipSetPrefab.Depart.Random(Random, null) : null;
		if (departText != null)
		{
			SpeakNotLocalized(departText.Translate(LocalizedText.TranslateFlag.None), true, m_onDismissFollowerDepartDialog, exit);
		}
		else
		{
			onDismissFollowerDepartDialog(exit);
		}
		return true;
	}
	/// <summary>
	/// Steps run in order: the follower is orphaned from the player, moved to the exit (or given a
	/// teleport effect in place when the argument is not a gateway), and destroyed. Only then is
	/// the player's FollowersTemporaryDepart called with the same, possibly null, gateway.
	/// </summary>
	private void onDismissFollowerDepartDialog(object userParam)
	{
		Player ownerPlayer = GetOwnerPlayer();
		if (ownerPlayer == null)
		{
			Debug.LogErrorFormat("Follower {0} has no owning player after dismiss depart dialog", this);
			return;
		}
		ownerPlayer.FollowerOrphan(this, false);
		Gateway gateway = userParam as Gateway;
		if (gateway != null)
		{
			TeleportTo(gateway.Actor.Coord);
		}
		else
		{
			Debug.LogErrorFormat("No exit for follower {0} depart", this);
			EffectManager.Instance.CreateTeleportEffect(Coord, Color.cyan);
		}
		Destroy();
		ownerPlayer.FollowersTemporaryDepart(gateway);
	}
	/// <summary>
	/// Moves the follower into the player's roster inventory, restarts the recovery clock and
	/// resurrects it. If the follower is not in the followers inventory, that is only logged and
	/// the move is still attempted.
	/// </summary>
	public bool ReturnToRoster()
	{
		Player ownerPlayer = GetOwnerPlayer();
		if (ownerPlayer == null)
		{
			Debug.LogErrorFormat("{0} is not owned by a player", this);
			return false;
		}
		InventoryLocation inventoryLocation = InventoryLocation;
		if (!inventoryLocation.IsValid() || inventoryLocation.Inventory.Prototype.Id != Inventory.Id.Followers)
		{
			Debug.LogErrorFormat("Expeceted {0} to be in follower inventory, but is instead in {1}", this, inventoryLocation);
		}
		Inventory rosterInventory = ownerPlayer.GetInventoryById(Inventory.Id.FollowerRoster);
		if (rosterInventory == null)
		{
			Debug.LogErrorFormat("Cannot move {0} to roster, container {1} does not have dest inventory", this, ownerPlayer);
			return false;
		}
		InventoryLocation invLoc = new InventoryLocation(rosterInventory, -1);
		if (!ChangeInventoryLocation(invLoc))
		{
			Debug.LogErrorFormat("Unable to move {0} to dest invLoc {1}", this, invLoc);
			return false;
		}
		m_addedToRosterTime = DateTime.Now;
		Resurrect(true);
		return true;
	}
	public override void OnMapReady(MapBase map, Player player)
	{
		base.OnMapReady(map, player);
		// A follower still marked dead when a map becomes ready is sent back to the roster.
		if (TestStatus(Actor.Status.Dead))
		{
			ReturnToRoster();
		}
		// The death-time flag takes effect only in a town, so recovery restarts counting from the
		// arrival there.
		if (map.IsTown && m_restartRecoveryOnTownLoad)
		{
			m_addedToRosterTime = DateTime.Now;
			m_restartRecoveryOnTownLoad = false;
		}
	}
	public void MakeReadyNow()
	{
		// Backdating by the full recovery time makes RecoveryTimeRemaining return zero at once.
		m_addedToRosterTime = DateTime.Now - s_recoveryTime;
	}
	protected override bool isDestroyedOnDie()
	{
		// In story mode, followers that ghost or are recruitable survive death as objects; in any
		// other mode, or with neither flag set, death destroys them.
		return !(GameSettings.Instance.IsStory && (GhostOnDie || Recruitable));
	}
	public override void OnDie(Actor killer)
	{
		// Captured before base.OnDie so that a recruitable follower can be put back where it was.
		InventoryLocation inventoryLocation = InventoryLocation;
		if (GhostOnDie && GameSettings.Instance.IsStory)
		{
			CombatManager combatManager = CombatManager.Instance;
			ModifierPrototype ghostFormModPrototype = combatManager.GhostFormModPrototype;
			Level level = global::Map.Instance.Level;
			// Levels flagged for a short ghost form use the combat manager's shorter turn count;
			// all others use the modifier's default.
			int durationInTurns = (!level.Prototype.GhostFormShortDuration) ? ghostFormModPrototype.DurationInTurnsDefault : combatManager.GhostFormShortDurationInTurns;
			Modifier modifier = AddModifier(ghostFormModPrototype, this, durationInTurns);
			// On success, the follower stays at 1 health as a ghost, and the base death handling
			// is skipped entirely.
			if (modifier != null)
			{
				Properties.SetFloat(Property.Health, 1f, default(PropertyParam), default(PropertyParam));
				Tutorial tutorial = Tutorial.Instance;
				// The first follower death in a dungeon plays a one-time tutorial bubble, marked
				// complete only if the dialog starts; after that, a death quip plays instead.
				if (tutorial != null && !tutorial.HasCompleted(Tutorial.Id.DungeonFollowerDeath))
				{
					Dialog.Settings settings = new Dialog.Settings(tutorial.DialogDungeonFollowerDeath);
					settings.NpcA = this;
					settings.Player = Player.GetPlayer(Player.Index.One);
					settings.Style = DialogPrototype.Style.Bubble;
					settings.ResurrectParticipants = false;
					settings.AllowDeadSpeakers = true;
					if (settings.Start() != null)
					{
						tutorial.Complete(Tutorial.Id.DungeonFollowerDeath, true);
					}
				}
				else if (QuipSetPrefab != null)
				{
					QuipSetPrefab.Say(this, QuipSet.QuipId.Death, false);
				}
				return;
			}
			// If the modifier cannot be added, the code falls through to a normal death.
			Debug.LogErrorFormat("Actor {0} cannot create ghost form", this);
		}
		base.OnDie(killer);
		if (Recruitable && GameSettings.Instance.IsStory)
		{
			// The follower is marked Saved and restored to its prior inventory slot, then faded
			// out over one second after a one-second delay. The fade callback restores full alpha
			// and returns it to the roster.
			Saved = true;
			if (!ChangeInventoryLocation(inventoryLocation))
			{
				Debug.LogErrorFormat("Unable to restore {0} to invLoc {1} after base.OnDie()", this, inventoryLocation);
			}
			FadableManager.FadeSettings fadeSettings = new FadableManager.FadeSettings();
			fadeSettings.FadeTime = TimeSpan.FromSeconds(1.0);
			fadeSettings.StartDelayTime = TimeSpan.FromSeconds(1.0);
			fadeSettings.OnComplete = m_onDieFadeOutComplete;
			FadableManager.Instance.AlphaOut(this, fadeSettings);
			m_restartRecoveryOnTownLoad = true;
		}
	}
	private void onDieFadeOutComplete(float alpha, IFadable fadable, object callbackParam)
	{
		FadableSetAlpha(1f);
		ReturnToRoster();
	}
	/// <summary>
	/// True when any quest prototype lists this follower's parent prefab as a cast member; false
	/// when there is no quest manager.
	/// </summary>
	public bool IsStoryCastMember()
	{
		QuestManager questManager = QuestManager.Instance;
		if (questManager != null)
		{
			for (int i = 0; i < questManager.AllQuestPrototypes.Count; i++)
			{
				QuestPrototype questPrototype = questManager.AllQuestPrototypes[i];
				if (questPrototype != null && questPrototype.FindCastMemberPrefab(ParentPrefab) != null)
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// For a gender other than male or female this returns null, which makes ChooseName log an
	/// error and pick nothing.
	/// </summary>
	protected virtual AutoSavedLocalizedTextSet getNames()
	{
		switch (FollowerGender)
		{
		case Actor.Gender.Male:
			return QuestManager.Instance.AllFollowerMaleNames;
		case Actor.Gender.Female:
			return QuestManager.Instance.AllFollowerFemaleNames;
		default:
			return null;
		}
	}
	public void ChooseName(Player player)
	{
		if (player == null)
		{
			Debug.LogErrorFormat("Player required to select npc name");
			return;
		}
		if (m_selectedName != null)
		{
			Debug.LogErrorFormat("Follower {0} has already selected a name {1}", this, m_selectedName);
			return;
		}
		AutoSavedLocalizedTextSet names = getNames();
		if (names == null || names.Count == 0)
		{
			Debug.LogErrorFormat("No follower names");
			return;
		}
		// Names already used by the player's followers are left out, each remaining name gets an
		// equal weight of 1, and the picker is freed after choosing.
		Picker<SavedLocalizedText> picker = PickerManager.Instance.NewPicker<SavedLocalizedText>(player.Random, null, true);
		for (int i = 0; i < names.Count; i++)
		{
			SavedLocalizedText savedName = names[i];
			if (savedName != null && !player.FollowerHasName(savedName))
			{
				picker.Add(savedName, 1);
			}
		}
		picker.Choose(out m_selectedName, false);
		picker.Free();
	}
	/// <summary>
	/// A chosen name that translates to a non-empty string is reported as a proper name. An empty
	/// translation is still returned when allowNull is set; otherwise the base display name is
	/// used.
	/// </summary>
	public override string TranslateDisplayName(out bool isProperName, bool allowNull = false)
	{
		isProperName = false;
		if (m_selectedName != null)
		{
			string text = m_selectedName.Translate(LocalizedText.TranslateFlag.None);
			if (!string.IsNullOrEmpty(text) || allowNull)
			{
				isProperName = true;
				return text;
			}
		}
		return base.TranslateDisplayName(out isProperName, allowNull);
	}
}
