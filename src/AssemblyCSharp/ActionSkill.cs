using UnityEngine;
using System;

namespace AssemblyCSharp
{
	/// <summary>
	/// Pooled turn action that runs one skill on a target. It listens to its owner's animations so
	/// the skill logic can wait for the execute animation's Contact event, and completion can wait
	/// for that animation's End event.
	/// </summary>
	public class ActionSkill : TurnAction, IAnimationListener
	{
		[Flags]
		public enum InitFlag
		{
			None 					= 0x00,
			DoWeaponSwitching 		= 0x01, 	// switch to weapon before using it
			IgnoreCost				= 0x02,		// initialize, but ignore the cost (this is basically to facilitate casting a spell before payment)
			IsHighPriority			= 0x04,		// Player-instigated action which should block scripted actions.
			SkipAnimations			= 0x08,		// Do not play ANY animation.
	    }	
		
		// Instance members
		MapCoord							m_originalCoord = MapCoord.Invalid;
		CombatTarget						m_target;
		Actor.IID							m_targetActorId;
		Skill								m_skill;
		SkillPrototype						m_lastSkillPrototype;
		Interact.Method						m_interactMethod;
		Anim.Id								m_weaponEquipAnimiation;
		ActionSkill.InitFlag				m_initFlags;
		SkillCost.RequirementResult			m_requirementResult;
		Anim.Id								m_animationExecute = Anim.Id.Invalid;
		Anim.Id								m_skillLogicAnim = Anim.Id.Invalid;
		Anim.Id								m_actionCompleteOnAnimEnd = Anim.Id.Invalid;
		InventoryLocation					m_shortcutVisualToClearOnExecuteInvLoc;
		bool								m_removeOwnerPropertiesFromUser;

		// Properties
		public override bool			VisualizeTurn					{ get { return true; } }
	
		public CombatTarget	Target 				{ get { return m_target; }}															// target of skill (note: this will only be set if user owns the skill)
		public override Skill	Skill				{ get { return m_skill; }}															// the skill being used (on owner)
		public Interact.Method			InteractMethod						{ get { return m_interactMethod; }}									// interact method on target being used
	
		/// <summary>
		/// Sets or clears every bit in bits. This is used to drop DoWeaponSwitching once the equip
		/// animation has ended.
		/// </summary>
		public void	SetInitFlag(InitFlag bits, bool value)
		{
			if (value)
				m_initFlags |= bits;
			else
				m_initFlags &= ~(bits);
		}	
		
		public bool	TestInitFlag(InitFlag flag)
		{
			return (m_initFlags & flag) != 0;
		}
		
		
		public override string					ToString()
		{
			return string.Format("{0}, ta.skill={1}, ta.lastSkill={2}", base.ToString(), m_skill, m_lastSkillPrototype);
		}
		
		public override void		ReturnToPool(ActionManager actionManager)
		{
			actionManager.ActionSkillPool.Free(this);
		}
		
		/// <summary>
		/// Undoes animation listening and the animation lock before the fields are cleared, because
		/// both go through the actor. Owner properties still attached are only logged here, and the
		/// flag is dropped without removing them.
		/// </summary>
		public override void		Reset()
		{
			if (m_removeOwnerPropertiesFromUser)
			{
				Debug.LogErrorFormat("Action {0} did not remove owner properties from user", this);
				m_removeOwnerPropertiesFromUser = false;
			}
			
			if (TestFlag(Flag.ListeningToAnimations))
				listenForActionOwnerAnimations(false);
			
			// This only decrements when this action holds the lock, so an unconditional call never
			// releases a lock this action didn't take.
			lockActionOwnerAnimations(false);
			
			if (m_skill != null)
			{
				if (m_skill.CurrentActionId != IID.Invalid)
					Debug.LogError(string.Format("Action {0} being reset, but still set in skill {1}, focing clear now", this, m_skill));
				
				// Unbinds the skill so it no longer treats this pooled instance as its running
				// action.
				m_skill.ClearCurrentAction();
			}
			
			m_target.Clear();
			m_targetActorId = Actor.IID.Invalid;
			m_originalCoord = MapCoord.Invalid;
			m_skill = null;
			m_interactMethod = Interact.Method.Invalid;
			m_initFlags = InitFlag.None;
			m_weaponEquipAnimiation = Anim.Id.Invalid;
			m_requirementResult = SkillCost.RequirementResult.Ok;
			m_skillLogicAnim = Anim.Id.Invalid;
			m_actionCompleteOnAnimEnd = Anim.Id.Invalid;
			m_animationExecute = Anim.Id.Idle_01;
			m_shortcutVisualToClearOnExecuteInvLoc = InventoryLocation.Invalid;
			
			base.Reset();
		}
		
		// valid only when action owner==skill user
		public bool	Initialize(IID actionId, Actor attacker, Skill skill, CombatTarget target, Interact.Method interactMethod, MapCoord originalCoord, InitFlag flags)
		{
			// Each rejection below returns false before any field is assigned.
			if (attacker.Properties.GetInt(Property.ActionsRestricted) > 0)
			{
				Debug.LogErrorFormat("Tried to init action for skill {0} with target {1}, but owner actor {2} actions are restricted", skill, target, attacker);
				return false;
			}
			
			// HACK: force needed weapon switching on followers. we can do this on all actors, but until we figure
			// out crashes that can occur...
			if (attacker as Follower != null)
				flags |= InitFlag.DoWeaponSwitching;

			// A skill serves one action at a time. CurrentActionId is cleared again in
			// cancelOrCompleteCommon or Reset.
			if (skill.CurrentActionId != IID.Invalid)
			{
				Debug.LogError(string.Format("Skill already doing an action, can't init. skill={0}, attacker={1}, target={2}", skill, attacker, target));
				return false;
			}
			
			if (!attacker.IsInWorld())
			{
				Debug.LogError(string.Format("Cannot init skill {0} action for not in world attacker {1}", skill, attacker));
				return false;
			}
			if (!attacker.Cell.IsRevealingOrRevealed)
			{
				Debug.LogError(string.Format("Cannot init skill {0} action for hiding attacker {1}", skill, attacker));
				return false;
			}
			
			TurnAction.ActionPointCost actionCost = skill.Prototype.Cost.ActionPoints;
			SkillCost.RequirementOption costRequirementOption = SkillCost.RequirementOption.None;
			m_requirementResult = SkillCost.RequirementResult.Ok;
			if ((flags & ActionSkill.InitFlag.IgnoreCost) == 0)
			{
				m_requirementResult = skill.UserMeetsCostRequirements(attacker, costRequirementOption);
			}
			// An unmet requirement is kept only for players. Their action is still initialized,
			// with no action point cost, and Start reports the unmet cost and cancels. For any
			// other actor the result is logged and forced back to Ok.
			if (m_requirementResult != SkillCost.RequirementResult.Ok)
			{
				if (attacker as Player == null)
				{
					// shouldn't get here for non-players, log this
					Debug.LogError(string.Format("Skill user does not meet requirements and they aren't a player. skill={0}, attacker={1}", skill, attacker));
					m_requirementResult = SkillCost.RequirementResult.Ok;
				}
				else
				{
					actionCost = ActionPointCost.None;
				}
			}

			m_target = target;
			// The id is kept apart from the target so IsTargetActorStillValid can look the actor
			// up again later.
			m_targetActorId = (m_target.TargetActor != null) ? m_target.TargetActor.Id : Actor.IID.Invalid;
			m_originalCoord = originalCoord;
			m_skill = skill;
			m_interactMethod = interactMethod;
			m_initFlags = flags;
			
			if (skill.Prototype.ActionOnInactiveIsOk)
				SetFlag(Flag.InactiveActorOk, true);
	
			// This survives cancel and complete, which set m_skill to null, so ToString can still
			// name the skill afterwards.
			m_lastSkillPrototype = m_skill.Prototype;				
			// Skill actions always run as Blocking.
			return initialize(actionId, attacker, actionCost, Run.Blocking);
		}
		
		/// <summary>
		/// Returns true only when an equip switch was started and listening began. The action then
		/// completes on that animation's End or Complete event, and the skill logic is not run by
		/// this action.
		/// </summary>
		bool	forceWeaponEquips()
		{
			if (TestInitFlag(InitFlag.DoWeaponSwitching))
			{
				Weapon weapon = m_skill.Owner as Weapon;
				if (weapon != null)
				{
					Inventory handWeaponInv = Actor.GetInventoryById(Inventory.Id.HandWeapon);
					if (handWeaponInv != null)
					{
						if (weapon.InventoryLocation.Inventory != handWeaponInv && !weapon.IsEquipped)
						{
							// switch to weapon, animate
							InventoryLocation preferredLocation = new InventoryLocation(handWeaponInv, 0);
							Weapon.EquipResult result = weapon.BeginEquip(m_skill.User, Weapon.EquipContext.Execute, out m_weaponEquipAnimiation, preferredLocation);
							if (result == Weapon.EquipResult.Switching)
							{
								listenForActionOwnerAnimations(true);
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		
		/// <summary>
		/// An invalid target, an unexecutable skill or a player's unmet cost gives Never. A moving
		/// target gives Wait, so the skill is held until the target stops.
		/// </summary>
		public override TurnAction.StartStatus	CanStart()
		{
			if (isTargetInvalid())
				return StartStatus.Never;
			
			if (isTargetActorMoving())
				return StartStatus.Wait;

			if (m_skill == null)
			{
				Debug.LogErrorFormat("Expected skill in ActionSkill.CanStart(): {0}", this);
				return StartStatus.Never;
			}
			
			if (m_skill.CanBeExecuted() != Skill.CanExecuteResultFlags.Success)
				return StartStatus.Never;

			if (m_requirementResult != SkillCost.RequirementResult.Ok)
			{
				Actor.SkillCostNotMet(m_skill, m_requirementResult);
				return StartStatus.Never;
			}

			// The target may have gone out of reach or sight since the action was planned; the
			// costs were asked above.
			Skill.TargetQuery query = new Skill.TargetQuery(m_target);
			query.Context = m_interactMethod;
			query.SetFlag(Skill.CanTargetFlags.IgnoreMaterialCost | Skill.CanTargetFlags.IgnoreActionPointCost, true);
			if (!m_skill.CanTarget(ref query))
				return StartStatus.Never;
	
			return base.CanStart();
		}
		
		public override Status	Start(ActionManager actionManager)
		{
			if (m_skill == null || !m_target.IsValid())
				return Status.Cancelled;

			var userModifierCollection = Actor.GetModifiers();
			if (userModifierCollection != null)
				userModifierCollection.OnStartSkillAction(this);

			// The original coord, when given, takes precedence over the target for facing.
			if (m_originalCoord != MapCoord.Invalid)
				Actor.OrientTo(m_originalCoord, Actor.OrientToFlag.None);
			else
				Actor.OrientTo(m_target, Actor.OrientToFlag.None);
			
			// All non ProcSkills do not actually come from the skill.owner
			// For example, a Pickaxe has a toggle skill on it, but can be used via shortcut,
			// which means the character must activate the skill. This leaves an inconsistancy
			// between the skill owner and user and in our code. To fix this, simply temporarily
			// append the owner's properties to the user, and remove them once the skill is executed (or cancelled)
			if (!m_skill.IsProcSkill && m_skill.Prototype.ExecutableViaShortcut && m_skill.Owner != m_skill.User)
				m_removeOwnerPropertiesFromUser = m_skill.User.Properties.AddChild(m_skill.Owner.Properties);
			
			// Owner properties added above are removed in cancelOrCompleteCommon, which checks
			// m_removeOwnerPropertiesFromUser.
			if (m_requirementResult != SkillCost.RequirementResult.Ok)
			{
				// we let player start actions that don't meet requirements, so if we see that
				// it means they were switching equips or finishing an animation, so cancel
				Actor.SkillCostNotMet(m_skill, m_requirementResult);
				return Status.Cancelled;
			}
			
			// Tell the skill we are using it now...
			m_skill.SetActionTarget(Target);

			// ...and then tell it this action has officially started
			if (m_skill.OnActionStarted(this) == AssemblyCSharp.Skill.ActionStartedResult.Cancel)
				return Status.Cancelled;

			// Update AI
			if (Actor.AI != null)
				Actor.AI.OnSkillActionStarted(this);
			
			// base.Start runs before the equip check. When a weapon switch starts, Running is
			// returned and no cost is paid or logic run here.
			Status status = base.Start(actionManager);
			if (status != Status.Cancelled)
			{
				if (forceWeaponEquips())
					return Status.Running;
				
				status = startSkillActionLogic(status);
			}
			
			return status;
		}
	
		/// <summary>
		/// Only an in-world Player gets quest events. Any other actor is ignored without logging.
		/// </summary>
		void sendPlayerQuestEvent(Quest.Event.Id eventId)
		{
			if (m_skill == null)
			{
				Debug.LogError(string.Format("ActionSkill {0} trying to send quest event, but no skill present", this));
				return;
			}
			
			Player player = Actor as Player;
			if (player != null && player.IsInWorld())
			{
				Quest.Event evt = new Quest.Event(eventId, player);
				evt.Skill = m_skill;
				player.Quests.SendEvent(evt);
			}
		}
	
		/// <summary>
		/// Effects, charges and costs are paid before an animation is chosen. They are spent even
		/// when the animation is refused and the logic runs at once.
		/// </summary>
		Status	startSkillActionLogic(Status currentStatus)
		{
			Status status = currentStatus;

			// Play on start FIEFX
			m_skill.CreateEffect(AssemblyCSharp.Skill.Effect.OnStart, m_skill.User);
			
			// Pay turn costs if using a charge-based skill
			m_skill.PayCharges();

			// Pay skill costs
			m_skill.PayCost();

			Weapon weapon = m_skill.Owner as Weapon;
			if (weapon != null)
				weapon.OnStartAttack(m_target);
			
			// With SkipAnimations this stays Invalid, so doSkillLogic runs immediately.
			m_animationExecute = Anim.Id.Invalid;
			if (!TestInitFlag(InitFlag.SkipAnimations))
				m_animationExecute = m_skill.SelectAnimationExecute();
			if (m_animationExecute != Anim.Id.Invalid)
			{
				// don't replay the same animation back-to-back if it doesn't restart, something is probably wrong...
				if (Actor.LastAnimationPlayed == m_animationExecute && !AnimationManager.AnimRestartsOnPlay(m_animationExecute))
				{
					Debug.LogError(string.Format("Actor {0} executing skill {1} but is already playing non-restarting anim {2}", Actor, m_skill, m_animationExecute));
					m_animationExecute = Anim.Id.Invalid;
				}
				else
				{
					// The returned id replaces the chosen one, so an Invalid result falls through
					// to immediate logic.
					m_animationExecute = Actor.PlayAnimation(m_animationExecute);
				}
			}
			
			// Logic is deferred to the Contact event. The owner's animations stay locked until the
			// prototype's AnimExecuteUnlockEvent or until doSkillLogic runs without an animation.
			if (m_animationExecute != Anim.Id.Invalid)
			{
				// listen for animation events
				m_skillLogicAnim = m_animationExecute;
				listenForActionOwnerAnimations(true);
				
				lockActionOwnerAnimations(true);
				status = Status.Running;
			}
			else
			{
				// do action logic immediately if we didn't have a logic anim
				status = doSkillLogic(m_animationExecute);
			}

			return status;
		}
		
		/// <summary>
		/// A second register is refused and logged. Unregistering always clears the flag, even when
		/// the actor reports failure, so Reset and CompleteAction do not try again.
		/// </summary>
		void	listenForActionOwnerAnimations(bool listen)
		{
			if (IsDestroyed() && listen)
			{
				Debug.LogError(string.Format("Action {0} is destroyed and can't listen to animations on {1}", this, Actor));
				return;
			}
			
			if (Actor == null)
			{
				Debug.LogError(string.Format("Action {0} cannot listen ({1}) for animations of owner because owner is null", this, listen ? "true" : "false"));
				return;
			}
			
			if (TestFlag(Flag.ListeningToAnimations) && listen)
			{
				Debug.LogError(string.Format("Action {0} is already listening for animations on {1}", this, Actor));
				return;
			}

			if (listen)
			{
				if (!Actor.RegisterAnimationListener(this))
					Debug.LogError(string.Format("Could not register action {0} as animation listener for {1}", this, Actor));
				else
					SetFlag(Flag.ListeningToAnimations, true);
			}
			else
			{
				if (!Actor.UnregisterAnimationListener(this))
					Debug.LogError(string.Format("Could not unregister action {0} as animation listener for {1}", this, Actor));
				SetFlag(Flag.ListeningToAnimations, false);
			}
		}
		
		/// <summary>
		/// AnimationsLocked is a counter shared with other holders. The LockingAnimations flag
		/// limits this action to one increment and makes it decrement only what it added.
		/// </summary>
		void	lockActionOwnerAnimations(bool lockAnimations)
		{
			if (lockAnimations)
			{
				if (TestFlag(Flag.LockingAnimations))
				{
					Debug.LogError(string.Format("Action {0} tried to double lock owner {1} animations", this, Actor));
				}
				else
				{
					Actor.Properties.Increment(Property.AnimationsLocked);
					SetFlag(Flag.LockingAnimations, true);
				}
			}
			else if (TestFlag(Flag.LockingAnimations))
			{
				Actor.Properties.Decrement(Property.AnimationsLocked);
				SetFlag(Flag.LockingAnimations, false);
			}
		}
		
		
		/// <summary>
		/// The actor dropped this listener itself. Only the flag is cleared, so no unregister is
		/// attempted later.
		/// </summary>
		public void	AnimationListenerExternallyUnregistered(IAnimatable animatable)
		{
			if (!TestFlag(Flag.ListeningToAnimations))
			{
				Debug.LogError(string.Format("Action {0} received external animation listen unregister for animatable {1}, but listening flag not set", this, animatable));
				return;
			}
			
			SetFlag(Flag.ListeningToAnimations, false);
		}
		
		
		/// <summary>
		/// Events from any other animatable are ignored. The end of the equip animation completes
		/// the action and returns before execute handling.
		/// </summary>
		public void	AnimationListenerOnEvent(IAnimatable animatable, Anim.Id animId, Anim.Event animEvent)
		{
			if (Actor == animatable as Actor)
			{
				if (m_skill != null)
					m_skill.OnAnimationEvent(animId, animEvent);
				
				if (TestInitFlag(InitFlag.DoWeaponSwitching) && animId == m_weaponEquipAnimiation)
				{
					if (animEvent == Anim.Event.End || animEvent == Anim.Event.Complete)
					{
						SetInitFlag(InitFlag.DoWeaponSwitching, false);
						m_weaponEquipAnimiation = Anim.Id.Invalid;
						listenForActionOwnerAnimations(false);
						CompleteAction();
						return;
					}
				}
				
				// The unlock event comes from the prototype and may fire before or after Contact.
				if (animId == m_animationExecute && animEvent == m_skill.Prototype.AnimExecuteUnlockEvent)
				{
					lockActionOwnerAnimations(false);
				}
				
				if (animId == m_skillLogicAnim && animEvent == Anim.Event.Contact)
				{
					// Cleared first so the logic runs at most once per action.
					m_skillLogicAnim = Anim.Id.Invalid;
						
					// Read before doSkillLogic, because completing inside it sets m_skill to null.
					SkillPrototype.ActionEndTrigger prevTrigger = m_skill.Prototype.ActionCompleteTrigger;
					Status status = doSkillLogic(animId);

					// If the skill didn't stop the action and it's marked as manual, then automatically complete so as not to break the game
					if (!IsDestroyed() && status != Status.Running && prevTrigger == SkillPrototype.ActionEndTrigger.Manual)
					{
						Debug.LogWarningFormat("Completing {0} because the skill logic is done but the end action trigger is set to manual", this);
						CompleteAction();
					}
				}
				else if (animId == m_actionCompleteOnAnimEnd && animEvent == Anim.Event.End)
				{
					m_actionCompleteOnAnimEnd = Anim.Id.Invalid;
					CompleteAction();
				}
			} // end if actor is the property owner
		}
		
		Status		doSkillLogic(Anim.Id executeAnim)
		{
			// Handle execute sound loop
			if (m_skill.Prototype.SoundLoopPrefab != null)
				m_skill.TryStartSoundLoop();

			// Play on cast FIEFX at current location of the skill user
			m_skill.CreateEffect(AssemblyCSharp.Skill.Effect.OnCast, m_skill.User);

			// Check if we should complete the action after the animation
			if (executeAnim != Anim.Id.Invalid)
			{
				// Completion is deferred to the End event of this same animation.
				if (m_skill.Prototype.ActionCompleteTrigger == SkillPrototype.ActionEndTrigger.ExecuteAnimationEnd)
					m_actionCompleteOnAnimEnd = executeAnim;
			}
			else // No execute anim
			{
				// Unlock body animations
				lockActionOwnerAnimations(false);
			}
			
			// Hack, see ShortcutSlot.OnSetSelection for more info. 
			if (m_shortcutVisualToClearOnExecuteInvLoc.IsValid())
			{
				ShortcutSlot.EnableExecuteVisual(m_shortcutVisualToClearOnExecuteInvLoc, false);
				// Cleared after one use so the visual is switched off only once.
				m_shortcutVisualToClearOnExecuteInvLoc = InventoryLocation.Invalid;
			}

			// Special case for skills that are executed from a shortcut - they need to make their shortcut
			// equipped.
			if (m_skill.Prototype.ExecutableViaShortcut)
			{
				InventoryLocation skillOwnerLocation = m_skill.Owner.InventoryLocation;
				// Only an owner sitting in a grid-bound Shortcut inventory gets its slot marked as
				// in use.
				if (skillOwnerLocation.IsValid() && skillOwnerLocation.Inventory.Prototype.Id == Inventory.Id.Shortcut 
					&& skillOwnerLocation.Inventory.IsBoundToGrid)
				{
					ShortcutGrid shortcutGrid = skillOwnerLocation.Inventory.InventoryGrid as ShortcutGrid;
					if (shortcutGrid != null)
						shortcutGrid.SetActiveSlot(InventoryGrid.SelectionType.Using, skillOwnerLocation.Slot, true);
				}
			}
			
			// Do the actual skill logic now
			Status status = Status.Cancelled;

			// Hallucinations kill the user on execute now. Not part of the skill logic, which we avoid due to possible skill
			// effects in prototypes. There's probably a better way to handle this, at which we should avoid dispatching any
			// action events for their skills as to prevent effects and modifier reactions.
			if (Actor.IsHallucination())
			{
				// The hallucination dies and reports Completed without DoSkill, so the target is
				// untouched. Costs were already paid in startSkillActionLogic.
				Actor.Kill(null, Combat.ChangeHealthFlags.None);
				status = Status.Completed;
			}
			else
			{
				status = m_skill.DoSkill(this, m_target, m_interactMethod);	
			}

			// On success, clear the action queue (the visuals included) because we want
			// the skill execute to interrupt everything we had planned. We do this
			// because this skill might move the player farther away than the current
			// plan actually has.
			if (status == Status.Running || status == Status.Completed)
			{
				// DoSkill may have destroyed this action. The queues are cleared only while it is
				// still alive.
				if (!IsDestroyed())
				{
					// Clear visuals for this skill's user
					CommandStack userStack = Actor ? Actor.CommandStack : null;
					if (userStack != null)
						userStack.Clear(false, CommandStack.CommandType.None);

					// Clear visuals for the target, clear execute also
					CommandStack targetStack = null;
					if (m_target.WasActorSet)
					{
						Actor targetActor = m_target.TargetActor;
						if (targetActor != null)
							targetStack = targetActor.CommandStack;
					}
					if (targetStack != null)
						targetStack.Clear(false, CommandStack.CommandType.None);
				}
			}

			return status;
		}
		//--------------------------------------------------------------------------
		public override bool InterruptsPlayerCommands()
		{
			// True only for an active actor other than player one.
			Actor user = Actor;
			if (user.gameObject.activeInHierarchy)
			{
				Player player = Player.GetPlayer(Player.Index.One);
				if (player != null && user != player)
					return true;
			}
				
			return false;
		}
		
		//--------------------------------------------------------------------------
		public override bool	DelaysOnSteppedTurn()
		{
			// all skills delay on stepped turns to prevent ability abuse
			return true;
		}

		//--------------------------------------------------------------------------
		protected override void	cancelOrCompleteCommon(bool warnIfUntracked)
		{
			// Undoes what Start added: owner properties, wardrobe state and the skill binding.
			// Setting m_skill to null makes a second call skip this block.
			if (m_skill != null)
			{
				// if we added properties, remove them
				if (m_removeOwnerPropertiesFromUser)
				{
					m_skill.User.Properties.RemoveChild(m_skill.Owner.Properties);
					m_removeOwnerPropertiesFromUser = false;
				}
				
				if (m_skill.Prototype.RestoreWardrobeOnComplete)
				{
					Actor.SetEquippedStatus(Inventory.Id.Shortcut, Actor.Status.WardrobeDisabled, false);
					Actor.RefreshWardrobe(Inventory.Id.Shortcut);
				}
				
				m_skill.ClearCurrentAction();
				m_skill = null;
			}
			
			base.cancelOrCompleteCommon(warnIfUntracked);
		}

		//--------------------------------------------------------------------------
		public override void	CompleteAction(bool warnIfUntracked=true)
		{
			// Listening stops first so no further animation event reaches this action while it
			// completes.
			if (TestFlag(Flag.ListeningToAnimations))
				listenForActionOwnerAnimations(false);
			
			if (m_skill != null)
			{
				sendPlayerQuestEvent(Quest.Event.Id.PlayerSkillCompleted);
			}
			
			base.CompleteAction(warnIfUntracked);
		}
		
		
		public void		ClearShortcutVisualOnExecute(InventoryLocation invLoc)
		{
			// The visual at this location is switched off when the skill logic runs.
			m_shortcutVisualToClearOnExecuteInvLoc = invLoc;
		}
		
		public bool	HasTargetActor()
		{
			return m_target.TargetActor != null;
		}
		
		bool	isTargetInvalid()
		{
			// A target without an actor is never invalid here.
			Actor targetActor = m_target.TargetActor;
			if (targetActor != null)
			{
				if (!targetActor.IsInWorld())					return true;
				if (!targetActor.Cell.IsRevealingOrRevealed)	return true;
			}
			
			return false;
		}
		
		bool	isTargetActorMoving()
		{
			Actor targetActor = m_target.TargetActor;
			if (targetActor != null)
			{
				Locomotor targetLocomotor = targetActor.Locomotor;
				if (targetLocomotor != null && targetLocomotor.IsLocomoting())
					return true;
			}
			return false;
		}
		
		public bool IsTargetActorStillValid()
		{
			// Looks the actor up by its stored id, so an actor removed since Initialize is caught.
			// Unlike isTargetInvalid, this also requires the actor to be alive.
			var targetActor = ActorManager.Instance.GetActor(m_targetActorId);
			// we previously had a target actor
			if (targetActor == null) 
				return false;
			if (!targetActor.IsAlive()) 
				return false;
			if (!targetActor.IsInWorld()) 
				return false;
			if (!targetActor.Cell.IsRevealingOrRevealed)	
				return false;
			
			return true;
		}
		//--------------------------------------------------------------------------
		public override void OnAddedToScriptedActionQueue()
		{
			base.OnAddedToScriptedActionQueue();
			// Requires m_skill to be set.
			m_skill.OnActionAddedToScriptedActionQueue(this);
		}
	}
}
