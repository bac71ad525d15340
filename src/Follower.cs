using System;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Party member whose turns come first from its command stack; in story mode it can survive death
/// as a ghost or return to the owner's roster to recover.
/// </summary>
public class Follower : Agent
{
	public Actor.Gender FollowerGender;
	public LootTable StartingEquipment;
	public QuipSet QuipSetPrefab;
	private AssemblyCSharp.CommandStack m_commandStack;
	private CombatFollower m_combatFollower;
	public bool GhostOnDie;
	public bool HealedByPartyConsumables;
	public bool AutoPickupAllowed;
	public bool Recruitable;
	public DialogPrototype RecruitFindDialog;
	public DialogPrototype RecruitMoreDialog;
	private DialogManager.DismissDialogCallback m_onDismissFollowerDepartDialog;
	private FadableManager.AlphaCallback m_onDieFadeOutComplete;
	/// <summary>
	/// Recovery is measured in wall-clock time from m_addedToRosterTime, not in game turns.
	/// </summary>
	private static TimeSpan s_recoveryTime = TimeSpan.FromMinutes(20.0);
	public override AssemblyCSharp.CommandStack CommandStack
	{
		get
		{
			return this.m_commandStack;
		}
	}
	public TimeSpan RecoveryTimeRemaining
	{
		get
		{
			// Clamped at zero: a follower added at 10:00 has 15 minutes left at 10:05 and zero
			// from 10:20 on.
			DateTime now = DateTime.Now;
			DateTime recoveredTime = this.m_addedToRosterTime + Follower.s_recoveryTime;
			if (recoveredTime < now)
			{
				return TimeSpan.Zero;
			}
			return recoveredTime - now;
		}
	}
	/// <summary>
	/// When true, Invulnerable is decremented on entering an inventory and incremented on leaving,
	/// so both hooks must stay paired.
	/// </summary>
	public bool VulnerableInInventory = true;
	protected bool m_restartRecoveryOnTownLoad;
	protected DateTime m_addedToRosterTime;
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
			return this.m_selectedName;
		}
	}
	public override void Awake()
	{
		base.Awake();
		this.m_onDismissFollowerDepartDialog = new DialogManager.DismissDialogCallback(this.onDismissFollowerDepartDialog);
		this.m_onDieFadeOutComplete = new FadableManager.AlphaCallback(this.onDieFadeOutComplete);
	}
	public override void OnCreate()
	{
		base.OnCreate();
		this.m_addedToRosterTime = DateTime.Now;
	}
	public virtual void OnActorCreated(Actor actor)
	{
		this.m_commandStack = new AssemblyCSharp.CommandStack(actor);
		if (this.m_commandStack == null)
		{
			Debug.LogError("Follow has no command stack component " + this);
		}
		this.m_combatFollower = (actor.Combat as CombatFollower);
		base.ChangeActionPriority(Actor.Priority.Followers);
	}
	public override void OnReady(bool wasLoadedFromArchive)
	{
		base.OnReady(wasLoadedFromArchive);
		if (!wasLoadedFromArchive && this.StartingEquipment != null)
		{
			base.GiveLoot(this.StartingEquipment, 0, LootEval.Option.None);
		}
	}
	public override void OnAddedToInventory(InventoryLocation invLoc)
	{
		base.OnAddedToInventory(invLoc);
		base.ChangeRevealTrigger(Actor.RevealTrigger.Intrinsic, -1);
		// Decrement runs after base.OnAddedToInventory, while the matching increment on removal
		// runs before the base call.
		if (this.VulnerableInInventory && !this.Properties.Decrement(Property.Invulnerable, default(PropertyParam), default(PropertyParam)))
		{
			Debug.LogErrorFormat("Error decrementing invulnerable for follower {0}", new object[]
			{
				this
			});
		}
	}
	public override void OnRemovedFromInventory(InventoryLocation prevInvLoc)
	{
		if (this.VulnerableInInventory && !this.Properties.Increment(Property.Invulnerable, default(PropertyParam), default(PropertyParam)))
		{
			Debug.LogErrorFormat("Error incrementing invulnerable for follower {0}", new object[]
			{
				this
			});
		}
		base.OnRemovedFromInventory(prevInvLoc);
	}
	public override void OnInventoryChanged(Actor changedActor, Actor.InventoryChange context)
	{
		base.OnInventoryChanged(changedActor, context);
		if (this.m_combatFollower != null)
		{
			this.m_combatFollower.OnItemInventoryChanged(changedActor, context);
		}
	}
	public override TurnAction doGenerateAction()
	{
		// A queued command always wins; the base agent logic runs only when the stack yields no
		// action.
		TurnAction turnAction = this.CommandStack.GenerateAction();
		if (turnAction != null)
		{
			return turnAction;
		}
		return base.doGenerateAction();
	}
	public bool SayQuip(QuipSet.QuipId id, bool blocking = false)
	{
		return this.QuipSetPrefab != null && this.QuipSetPrefab.Say(this, id, blocking);
	}
	/// <summary>
	/// Returns false and changes nothing if the follower is already in the requested state or the
	/// modifier cannot be added or found.
	/// </summary>
	private bool ghostForm(bool doEffects, bool ghostFormActive)
	{
		CombatManager combatManager = CombatManager.Instance;
		if (ghostFormActive)
		{
			if (this.IsGhost)
			{
				Debug.LogErrorFormat("Tried to double set ghost form for {0}", new object[]
				{
					this
				});
				return false;
			}
			ModifierCollection modifiers = base.GetModifiers(true);
			if (modifiers == null)
			{
				Debug.LogErrorFormat("No modifier collection for {0} to enable ghost form", new object[]
				{
					this
				});
				return false;
			}
			int durationInTurnsDefault = combatManager.GhostFormModPrototype.DurationInTurnsDefault;
			Modifier modifier = modifiers.AddModifier(combatManager.GhostFormModPrototype, this, durationInTurnsDefault);
			if (modifier == null)
			{
				Debug.LogErrorFormat("Error adding ghost form modifier to {0}", new object[]
				{
					this
				});
				return false;
			}
			// Entering ghost form leaves the follower at exactly 1 health.
			this.Properties.SetFloat(Property.Health, 1f, default(PropertyParam), default(PropertyParam));
		}
		else
		{
			if (!this.IsGhost)
			{
				Debug.LogErrorFormat("Trying to turn off ghost form, but actor {0} is not a ghost", this);
				return false;
			}
			ModifierCollection modifiers = base.GetModifiers(false);
			if (modifiers == null)
			{
				Debug.LogErrorFormat("No modifier collection for {0} when removing ghost form", new object[]
				{
					this
				});
				return false;
			}
			Modifier modifier = modifiers.GetModifier(this.Id, combatManager.GhostFormModPrototype);
			if (modifier == null)
			{
				Debug.LogErrorFormat("Ghost form modifier not found on actor {0} when disabling ghost form", new object[]
				{
					this
				});
				return false;
			}
			modifier.DestroyModifier();
		}
		return true;
	}
	public override bool IsForcedMovementAllowed()
	{
		Actor ultimateOwner = this.GetUltimateOwner();
		// Forced movement is allowed only when the topmost owner is a Player.
		return (ultimateOwner as Player) != null && base.IsForcedMovementAllowed();
	}
	public override bool Transfer(Archive archive)
	{
		if (!base.Transfer(archive))
		{
			return false;
		}
		// These fields exist only from FollowerRecruits on; Pet transfers the same fields for
		// older archives. Save and load must keep this order.
		if (archive.Version >= SaveGameVersion.FollowerRecruits)
		{
			archive.TransferDateTime(ref this.m_addedToRosterTime);
			// Dead is a status flag, so it goes through a local and is set back after the
			// transfer.
			bool isDead = base.TestStatus(Actor.Status.Dead);
			archive.TransferBool(ref isDead);
			base.SetStatus(Actor.Status.Dead, isDead);
			archive.TransferBool(ref this.m_restartRecoveryOnTownLoad);
		}
		if (archive.Version >= SaveGameVersion.RandomFollowerNames)
		{
			// A presence flag is written first so an unnamed follower stores no prefab reference;
			// a reference that cannot be resolved fails the whole load.
			bool hasSelectedName = this.m_selectedName != null;
			archive.TransferBool(ref hasSelectedName);
			if (hasSelectedName && !archive.TransferPrefabReference<SavedLocalizedText>(ref this.m_selectedName, true))
			{
				Debug.LogErrorFormat("Unable to resolve NPC selected name prefab reference", new object[0]);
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
		// A ghost never counts as alive, even when the base agent does.
		return !this.IsGhost && base.IsAlive();
	}
	public override bool CanAutoPickupNearby()
	{
		if (!this.AutoPickupAllowed)
		{
			return false;
		}
		Player player = this.GetUltimateOwner() as Player;
		return player != null;
	}
	public override void OnPickupAnimationComplete()
	{
		base.OnPickupAnimationComplete();
		if (this.Inventories != null)
		{
			Player player = this.GetUltimateOwner() as Player;
			if (player != null)
			{
				ActorClass autoPickupClass = ActorManager.Instance.AutoPickupClass;
				// Only auto-pickup items carried on the follower's person move to the player; an
				// item with no valid pickup location stays with the follower.
				foreach (Actor actor in this.Inventories.EnumerateActors(InventoryCollection.EnumerateOption.OnPersonInventories, Inventory.EnumerateOption.None, null))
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
			Debug.LogErrorFormat("No exit for follower {0} depart", new object[]
			{
				this
			});
			return false;
		}
		Player ownerPlayer = this.GetOwnerPlayer();
		if (ownerPlayer == null)
		{
			Debug.LogErrorFormat("Follower {0} has no owning player", new object[]
			{
				this
			});
			return false;
		}
		// A follower that is not fully visible is first moved onto its owner's tile.
		if (!base.IsFullyVisible())
		{
			this.TeleportTo(ownerPlayer.Coord);
		}
		// With a depart line, the exit goes to the dialog and departure finishes on dismissal;
		// without one it finishes immediately.
		LocalizedText departText = (this.QuipSetPrefab != null) ? this.QuipSetPrefab.Depart.Random(this.Random, null) : null;
		if (departText != null)
		{
			this.SpeakNotLocalized(departText.Translate(LocalizedText.TranslateFlag.None), true, this.m_onDismissFollowerDepartDialog, exit);
		}
		else
		{
			this.onDismissFollowerDepartDialog(exit);
		}
		return true;
	}
	private void onDismissFollowerDepartDialog(object userParam)
	{
		Player ownerPlayer = this.GetOwnerPlayer();
		if (ownerPlayer == null)
		{
			Debug.LogErrorFormat("Follower {0} has no owning player after dismiss depart dialog", new object[]
			{
				this
			});
			return;
		}
		// The owner is read before orphaning and reused after Destroy for
		// FollowersTemporaryDepart.
		ownerPlayer.FollowerOrphan(this, false);
		Gateway gateway = userParam as Gateway;
		if (gateway != null)
		{
			this.TeleportTo(gateway.Actor.Coord);
		}
		else
		{
			Debug.LogErrorFormat("No exit for follower {0} depart", new object[]
			{
				this
			});
			EffectManager.Instance.CreateTeleportEffect(this.Coord, Color.cyan);
		}
		this.Destroy();
		ownerPlayer.FollowersTemporaryDepart(gateway);
	}
	public bool ReturnToRoster()
	{
		Player ownerPlayer = this.GetOwnerPlayer();
		if (ownerPlayer == null)
		{
			Debug.LogErrorFormat("{0} is not owned by a player", new object[]
			{
				this
			});
			return false;
		}
		InventoryLocation inventoryLocation = this.InventoryLocation;
		// Being outside the followers inventory is only logged; the move to the roster still goes
		// ahead.
		if (!inventoryLocation.IsValid() || inventoryLocation.Inventory.Prototype.Id != Inventory.Id.Followers)
		{
			Debug.LogErrorFormat("Expeceted {0} to be in follower inventory, but is instead in {1}", new object[]
			{
				this,
				inventoryLocation
			});
		}
		Inventory rosterInventory = ownerPlayer.GetInventoryById(Inventory.Id.FollowerRoster);
		if (rosterInventory == null)
		{
			Debug.LogErrorFormat("Cannot move {0} to roster, container {1} does not have dest inventory", new object[]
			{
				this,
				ownerPlayer
			});
			return false;
		}
		// Slot -1 is passed for the roster location.
		InventoryLocation invLoc = new InventoryLocation(rosterInventory, -1);
		if (!this.ChangeInventoryLocation(invLoc))
		{
			Debug.LogErrorFormat("Unable to move {0} to dest invLoc {1}", new object[]
			{
				this,
				invLoc
			});
			return false;
		}
		// Entering the roster restarts the recovery clock and resurrects the follower.
		this.m_addedToRosterTime = DateTime.Now;
		this.Resurrect(true);
		return true;
	}
	public override void OnMapReady(MapBase map, Player player)
	{
		base.OnMapReady(map, player);
		// A follower loaded while dead goes straight back to the roster.
		if (base.TestStatus(Actor.Status.Dead))
		{
			this.ReturnToRoster();
		}
		// The restart flag set on death resets the clock once, on the first town load, so recovery
		// counts from arrival in town.
		if (map.IsTown && this.m_restartRecoveryOnTownLoad)
		{
			this.m_addedToRosterTime = DateTime.Now;
			this.m_restartRecoveryOnTownLoad = false;
		}
	}
	public void MakeReadyNow()
	{
		// Backdates roster entry by the full recovery time, so RecoveryTimeRemaining is zero at
		// once.
		this.m_addedToRosterTime = DateTime.Now - Follower.s_recoveryTime;
	}
	protected override bool isDestroyedOnDie()
	{
		// Outside story mode, or without GhostOnDie or Recruitable, the follower is destroyed on
		// death.
		return !(GameSettings.Instance.IsStory && (this.GhostOnDie || this.Recruitable));
	}
	public override void OnDie(Actor killer)
	{
		// Captured before base.OnDie so a recruitable follower can be put back in the same slot
		// afterwards.
		InventoryLocation inventoryLocation = this.InventoryLocation;
		if (this.GhostOnDie && GameSettings.Instance.IsStory)
		{
			CombatManager combatManager = CombatManager.Instance;
			ModifierPrototype ghostFormModPrototype = combatManager.GhostFormModPrototype;
			Level level = global::Map.Instance.Level;
			// Levels flagged for short ghost form use the shorter duration from CombatManager.
			int durationInTurns = (!level.Prototype.GhostFormShortDuration) ? ghostFormModPrototype.DurationInTurnsDefault : combatManager.GhostFormShortDurationInTurns;
			Modifier modifier = base.AddModifier(ghostFormModPrototype, this, durationInTurns);
			if (modifier != null)
			{
				this.Properties.SetFloat(Property.Health, 1f, default(PropertyParam), default(PropertyParam));
				Tutorial tutorial = Tutorial.Instance;
				// The death tutorial plays only until it completes once; after that the death quip
				// is said instead.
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
				else if (this.QuipSetPrefab != null)
				{
					this.QuipSetPrefab.Say(this, QuipSet.QuipId.Death, false);
				}
				// The ghost path returns before base.OnDie, so the normal death handling is
				// skipped. If the modifier fails, the code falls through to an ordinary death.
				return;
			}
			Debug.LogErrorFormat("Actor {0} cannot create ghost form", new object[]
			{
				this
			});
		}
		base.OnDie(killer);
		if (this.Recruitable && GameSettings.Instance.IsStory)
		{
			// Saved is set and the fade runs for 1 second after a 1 second delay; the fade
			// callback then moves the follower to the roster.
			this.Saved = true;
			if (!this.ChangeInventoryLocation(inventoryLocation))
			{
				Debug.LogErrorFormat("Unable to restore {0} to invLoc {1} after base.OnDie()", new object[]
				{
					this,
					inventoryLocation
				});
			}
			FadableManager.FadeSettings fadeSettings = new FadableManager.FadeSettings();
			fadeSettings.FadeTime = TimeSpan.FromSeconds(1.0);
			fadeSettings.StartDelayTime = TimeSpan.FromSeconds(1.0);
			fadeSettings.OnComplete = this.m_onDieFadeOutComplete;
			FadableManager.Instance.AlphaOut(this, fadeSettings);
			this.m_restartRecoveryOnTownLoad = true;
		}
	}
	private void onDieFadeOutComplete(float alpha, IFadable fadable, object callbackParam)
	{
		// Alpha is restored before returning to the roster so the follower is visible again when
		// reused.
		base.FadableSetAlpha(1f);
		this.ReturnToRoster();
	}
	public bool IsStoryCastMember()
	{
		QuestManager questManager = QuestManager.Instance;
		if (questManager != null)
		{
			for (int i = 0; i < questManager.AllQuestPrototypes.Count; i++)
			{
				QuestPrototype questPrototype = questManager.AllQuestPrototypes[i];
				// True if any quest lists this follower's parent prefab as a cast member; false
				// when there is no QuestManager.
				if (!(questPrototype == null) && !(questPrototype.FindCastMemberPrefab(base.ParentPrefab) == null))
				{
					return true;
				}
			}
		}
		return false;
	}
	protected virtual AutoSavedLocalizedTextSet getNames()
	{
		switch (this.FollowerGender)
		{
		case Actor.Gender.Male:
			return QuestManager.Instance.AllFollowerMaleNames;
		case Actor.Gender.Female:
			return QuestManager.Instance.AllFollowerFemaleNames;
		// Any other gender has no name set, so ChooseName logs and leaves the follower unnamed.
		default:
			return null;
		}
	}
	public void ChooseName(Player player)
	{
		if (player == null)
		{
			Debug.LogErrorFormat("Player required to select npc name", new object[0]);
			return;
		}
		// A name that is already chosen is never replaced.
		if (this.m_selectedName != null)
		{
			Debug.LogErrorFormat("Follower {0} has already selected a name {1}", new object[]
			{
				this,
				this.m_selectedName
			});
			return;
		}
		AutoSavedLocalizedTextSet names = this.getNames();
		if (names == null || names.Count == 0)
		{
			Debug.LogErrorFormat("No follower names", new object[0]);
			return;
		}
		Picker<SavedLocalizedText> picker = PickerManager.Instance.NewPicker<SavedLocalizedText>(player.Random, null, true);
		for (int i = 0; i < names.Count; i++)
		{
			SavedLocalizedText savedName = names[i];
			// Names already used by the player's followers are excluded; each remaining name has
			// weight 1.
			if (!(savedName == null) && !player.FollowerHasName(savedName))
			{
				picker.Add(savedName, 1);
			}
		}
		picker.Choose(out this.m_selectedName, false);
		picker.Free();
	}
	public override string TranslateDisplayName(out bool isProperName, bool allowNull = false)
	{
		isProperName = false;
		if (this.m_selectedName != null)
		{
			string text = this.m_selectedName.Translate(LocalizedText.TranslateFlag.None);
			// An empty translation falls back to the base display name unless allowNull is set.
			if (!string.IsNullOrEmpty(text) || allowNull)
			{
				isProperName = true;
				return text;
			}
		}
		return base.TranslateDisplayName(out isProperName, allowNull);
	}
}
