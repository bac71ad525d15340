using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// One owner's instance of a SkillPrototype. The owner is the actor or item that has the skill;
	/// the user is the character who acts with it (the owner itself, or whoever carries the item).
	/// A skill serves one ActionSkill at a time: CurrentActionId is set when that action starts and
	/// cleared when it ends.
	/// </summary>
	public class Skill : IPropertyOwner
	{
		[System.Flags]
		public enum CanTargetFlags
		{
			None							= 0,
			IgnoreIgnoredByAIActorClass		= 1 << 0,
			IgnoreMaterialCost				= 1 << 1,
			IgnoreActionPointCost			= 1 << 2,
			IgnoreLineOfSight				= 1 << 3,
			IgnoreDestructibles				= 1 << 4,
		}

		/// <summary>
		/// Why a skill can't be used now; Success (0) when it can.
		/// </summary>
		[System.Flags]
		public enum CanExecuteResultFlags
		{
			Success							= 0,
			NoUser							= 1 << 0,
			NoRank							= 1 << 1,
			Silenced						= 1 << 2,
			ActionsRestricted				= 1 << 3,
			Cooldown						= 1 << 4,
			Hallucination					= 1 << 5,
		}

		/// <summary>
		/// The effect lists of the prototype, by when they play.
		/// </summary>
		public enum Effect
		{
			OnStart,
			OnCast,
			OnHit,
			OnCombat,
			OnCustom01,
		}

		public enum ActionStartedResult
		{
			Continue,
			Cancel,
		}

		/// <summary>
		/// Whose properties a payload's attack values are read from.
		/// </summary>
		public enum PayloadPropertySource
		{
			SkillOwner,
			SkillUser,
		}

		/// <summary>
		/// The outcome of a targeting test. It is a success only when a skill tested the target and
		/// found nothing wrong, so a fresh result is not one.
		/// </summary>
		public struct CanTargetResult
		{
			[System.Flags]
			public enum Flag
			{
				Success						= 0,
				RestrictedBySkillLogic		= 1 << 0,
				TargetTooFar				= 1 << 1,
				InvalidTarget				= 1 << 2,
				NoLineOfSight				= 1 << 3,
				CostNotMet					= 1 << 4,
				CannotExecute				= 1 << 5,
			}

			public Skill Skill;
			public CombatTarget Target;
			public Flag Flags;

			public CanTargetResult(CombatTarget target, Skill skill, Flag flags)
			{
				Target = target;
				Skill = skill;
				Flags = flags;
			}

			public bool IsSuccess()
			{
				return Skill != null && Flags == Flag.Success;
			}

			public void SetFlag(Flag flag, bool value)
			{
				if (value)
					Flags |= flag;
				else
					Flags &= ~flag;
			}
		}

		/// <summary>
		/// A question put to CanTarget: the target, how the user means to reach it and which checks
		/// to skip. CanTarget writes its answer to Result.
		/// </summary>
		public struct TargetQuery
		{
			public CombatTarget Target;
			public CanTargetResult Result;
			public CanTargetFlags Flags;

			public TargetQuery(CombatTarget target)
			{
				Target = target;
				Result = new CanTargetResult();
				Flags = CanTargetFlags.None;
				Context = Interact.Method.Invalid;
			}

			public Interact.Method Context { get; set; }

			public void SetFlag(CanTargetFlags flag, bool value)
			{
				if (value)
					Flags |= flag;
				else
					Flags &= ~flag;
			}

			public bool TestFlag(CanTargetFlags flag)
			{
				return (Flags & flag) != 0;
			}
		}

		private SoundContainer m_soundLoop;
		private int m_lastActionTurn = int.MinValue;

		public Skill(SkillPrototype prototype, Actor owner)
		{
			Prototype = prototype;
			Owner = owner;
			CurrentActionId = TurnAction.IID.Invalid;
			Target = CombatTarget.Invalid;
			Properties = new SkillPropertyCollection(this);
		}

		public SkillPrototype Prototype { get; private set; }

		public Actor Owner { get; private set; }

		/// <summary>
		/// The owner, or for an item whoever holds it.
		/// </summary>
		public Actor User
		{
			get { return (Owner is Item) ? Owner.GetUltimateContainer() : Owner; }
		}

		public PropertyCollection Properties { get; private set; }

		/// <summary>
		/// A skill an item sets off by itself in combat, rather than one its user acts with.
		/// </summary>
		public bool IsProcSkill { get; private set; }

		/// <summary>
		/// How likely the AI picks this skill among equally good ones.
		/// </summary>
		public int WeightWithinStanceGroup { get { return 1; } }

		public TurnAction.IID CurrentActionId { get; private set; }

		public CombatTarget Target { get; private set; }

		public override string ToString()
		{
			return string.Format("Skill({0}, owner={1})", Prototype, Owner);
		}

		#region executing
		/// <summary>
		/// Whether the user can act with the skill at all right now, whatever the target.
		/// </summary>
		public CanExecuteResultFlags CanBeExecuted()
		{
			Actor user = User;
			if (user == null || !user.IsAlive())
				return CanExecuteResultFlags.NoUser;

			CanExecuteResultFlags result = CanExecuteResultFlags.Success;
			if (Prototype.RequiresRank && Properties.GetInt(Property.Rank) < 1)
				result |= CanExecuteResultFlags.NoRank;
			if (Prototype.SilenceDisables && user.IsSilenced())
				result |= CanExecuteResultFlags.Silenced;
			if (!Prototype.AllowActionsRestricted && user.Properties.GetInt(Property.ActionsRestricted) > 0)
				result |= CanExecuteResultFlags.ActionsRestricted;
			if (Prototype.CooldownInTurns > 0 && CurrentActionId == TurnAction.IID.Invalid && m_lastActionTurn >= ActionManager.Instance.CurrentTurn - Prototype.CooldownInTurns)
				result |= CanExecuteResultFlags.Cooldown;
			if (!Prototype.HallucinationCanUse && user.IsHallucination())
				result |= CanExecuteResultFlags.Hallucination;
			return result;
		}

		public SkillCost.RequirementResult UserMeetsCostRequirements(Actor user, SkillCost.RequirementOption options)
		{
			if (Prototype.Cost == null)
				return SkillCost.RequirementResult.Ok;
			return Prototype.Cost.HasRequirements(user, options);
		}

		/// <summary>
		/// Can the user use the skill on the query's target? The answer goes to query.Result, and
		/// true is returned on success. Targets too far off fail with TargetTooFar alone when
		/// nothing else is wrong, so the AI can walk closer.
		/// </summary>
		public virtual bool CanTarget(ref TargetQuery query)
		{
			query.Result = new CanTargetResult(query.Target, this, CanTargetResult.Flag.Success);
			SkillPrototype proto = Prototype;
			Actor user = User;
			CombatTarget target = query.Target;

			if (CanBeExecuted() != CanExecuteResultFlags.Success)
			{
				query.Result.SetFlag(CanTargetResult.Flag.CannotExecute, true);
				return false;
			}
			if (!target.IsValid() || target.TargetMap == null || user.Map != target.TargetMap)
			{
				query.Result.SetFlag(CanTargetResult.Flag.InvalidTarget, true);
				return false;
			}

			Actor targetActor = target.TargetActor;
			if (targetActor != null)
			{
				bool hostile = user.IsHostileTo(targetActor, true);
				if ((targetActor == user && !proto.AllowTargetSelf) ||
					!targetActor.IsAlive() ||
					(proto.RequireTargetHealth && targetActor.Combat == null) ||
					(proto.RequireHostileToTargetActor && !hostile) ||
					(proto.RequireFriendlyToTargetActor && hostile) ||
					(proto.RequireTargetPlayer && !(targetActor is Player)) ||
					(!proto.AllowSpecialQualityTargets && targetActor.IsSpecialQuality()) ||
					(!proto.AllowTargetInvisible && targetActor.IsInvisible()))
				{
					query.Result.SetFlag(CanTargetResult.Flag.InvalidTarget, true);
				}
				if (targetActor != user && (!targetActor.IsTargetableBySkills || targetActor.IsImmuneToSkill(proto)))
				{
					query.Result.SetFlag(CanTargetResult.Flag.RestrictedBySkillLogic, true);
				}
			}
			else if (proto.RequireTargetActor)
			{
				query.Result.SetFlag(CanTargetResult.Flag.InvalidTarget, true);
			}

			Cell cell = target.TargetMap.GetCell(target.TargetCoord);
			if ((proto.RequiresTargetCell && cell == null) ||
				(proto.RequiresTargetFloor && (cell == null || !cell.IsFloor)) ||
				(proto.RequiresRevealedLocation && (cell == null || !cell.IsRevealingOrRevealed)))
			{
				query.Result.SetFlag(CanTargetResult.Flag.InvalidTarget, true);
			}

			SkillCost.RequirementOption costOptions = SkillCost.RequirementOption.None;
			if (query.TestFlag(CanTargetFlags.IgnoreMaterialCost))
				costOptions |= SkillCost.RequirementOption.IgnoreMaterials;
			if (query.TestFlag(CanTargetFlags.IgnoreActionPointCost))
				costOptions |= SkillCost.RequirementOption.IgnoreActionPoints;
			if (UserMeetsCostRequirements(user, costOptions) != SkillCost.RequirementResult.Ok)
			{
				query.Result.SetFlag(CanTargetResult.Flag.CostNotMet, true);
			}

			if (targetActor != user)
			{
				int distance = (target.TargetCoord - user.Coord).Length;
				if (distance > Mathf.Max(proto.MaxRangeInTiles, 1))
				{
					query.Result.SetFlag(CanTargetResult.Flag.TargetTooFar, true);
				}
				else if (proto.RequireClearLineOfSight && !query.TestFlag(CanTargetFlags.IgnoreLineOfSight) &&
					!user.ClearLineOfSightTo(target.TargetCoord))
				{
					query.Result.SetFlag(CanTargetResult.Flag.NoLineOfSight, true);
				}
			}

			return query.Result.IsSuccess();
		}

		public void SetActionTarget(CombatTarget target)
		{
			Target = target;
		}

		/// <summary>
		/// Binds the skill to the action that runs it and starts its cooldown.
		/// </summary>
		public virtual ActionStartedResult OnActionStarted(ActionSkill action)
		{
			CurrentActionId = action.Id;
			m_lastActionTurn = ActionManager.Instance.CurrentTurn;
			if (Prototype.SoundLoopTrigger == SkillPrototype.SoundTrigger.OnStartAction && Prototype.SoundLoopPrefab != null)
				TryStartSoundLoop();
			return ActionStartedResult.Continue;
		}

		public void OnActionAddedToScriptedActionQueue(ActionSkill action)
		{
			CurrentActionId = action.Id;
		}

		/// <summary>
		/// Unbinds the skill from its action and stops its sound loop, fading it over
		/// SoundLoopStopTimeInSeconds.
		/// </summary>
		public virtual void ClearCurrentAction()
		{
			CurrentActionId = TurnAction.IID.Invalid;
			Target = CombatTarget.Invalid;
			if (m_soundLoop != null)
			{
				m_soundLoop.Stop(Prototype.SoundLoopStopTimeInSeconds);
				m_soundLoop = null;
			}
		}

		/// <summary>
		/// Completes the action the skill is running, looked up by its id.
		/// </summary>
		protected void completeAction(bool warnIfUntracked)
		{
			TurnAction action = ActionManager.Instance.GetAction(CurrentActionId);
			if (action == null)
			{
				Debug.LogErrorFormat("Skill {0} has no action {1} to complete", this, CurrentActionId);
				CurrentActionId = TurnAction.IID.Invalid;
				return;
			}
			action.CompleteAction(warnIfUntracked);
		}

		/// <summary>
		/// The skill's description for its tooltip; color is the text's colour, for subclasses that
		/// colour values within it.
		/// </summary>
		public virtual string DetailedDescription(Color color)
		{
			return Prototype.DisplayDescription.Translate(LocalizedText.TranslateFlag.None);
		}

		public Anim.Id SelectAnimationExecute()
		{
			return Prototype.AnimationExecute;
		}

		public virtual void OnAnimationEvent(Anim.Id animId, Anim.Event animEvent)
		{
			if (animEvent == Anim.Event.Contact && Prototype.SoundLoopTrigger == SkillPrototype.SoundTrigger.OnContact && Prototype.SoundLoopPrefab != null)
				TryStartSoundLoop();
		}

		/// <summary>
		/// Starts the prototype's sound loop at the user, unless it already plays.
		/// </summary>
		public void TryStartSoundLoop()
		{
			if (m_soundLoop == null && Prototype.SoundLoopPrefab != null)
				m_soundLoop = Prototype.SoundLoopPrefab.Play(User.Coord);
		}

		/// <summary>
		/// The skill's deed on the target. A plain skill hits the target actor, if there is one,
		/// with its payload. A subclass does its own deed, hits included, and calls this first for
		/// nothing more, so for it this does nothing.
		/// </summary>
		public virtual TurnAction.Status DoSkill(TurnAction action, CombatTarget target, Interact.Method method)
		{
			if (GetType() != typeof(Skill))
				return TurnAction.Status.Completed;
			if (target.TargetActor != null)
				DoCombat(target, 1f, Combat.CombatFlag.None);
			else if (Prototype.OnHitEffectWithoutTarget)
				CreateEffect(Effect.OnHit, null);
			return TurnAction.Status.Completed;
		}
		#endregion

		#region cost
		/// <summary>
		/// Charged skills (RequiresOwnerCharges) would spend a charge here; no item keeps a count of
		/// its charges, so there is none to spend.
		/// </summary>
		public void PayCharges()
		{
		}

		/// <summary>
		/// Takes the materials from the user; action points are paid by the action.
		/// </summary>
		public void PayCost()
		{
			if (Prototype.Cost != null && !Prototype.Cost.PayMaterialCost(User))
				Debug.LogErrorFormat("Skill {0} could not pay its materials from {1}", this, User);
		}
		#endregion

		#region combat
		/// <summary>
		/// Hits the target's actor with the skill's payload times damageMultiplier, then, unless it
		/// died or the hit was halted, gives it the on-hit modifiers; the on-hit effects play on
		/// it either way.
		/// </summary>
		protected Combat.Result DoCombat(CombatTarget target, float damageMultiplier, Combat.CombatFlag flags)
		{
			Actor targetActor = target.TargetActor;
			if (targetActor == null || targetActor.Combat == null)
				return Combat.Result.None;

			DamagePayload payload = InstanceDamagePayload(damageMultiplier, PayloadPropertySource.SkillOwner, false);
			Actor instrument = (Owner != User) ? Owner : null;
			Combat.Result result = targetActor.Combat.DoCombat(User, instrument, payload, flags);
			payload.Free();

			if (!Combat.TestResult(result, Combat.Result.Died | Combat.Result.HaltSpecialEffectCombat))
				applyOnHitModifiers(targetActor);
			CreateEffect(Effect.OnHit, targetActor);
			return result;
		}

		/// <summary>
		/// Gives the target each on-hit modifier it isn't immune to, for the modifier's default
		/// duration.
		/// </summary>
		protected void applyOnHitModifiers(Actor target)
		{
			if (Prototype.OnHitModifiers == null)
				return;
			foreach (ModifierPrototype modifierPrototype in Prototype.OnHitModifiers)
			{
				if (modifierPrototype != null && !target.HasModifierImmunity(modifierPrototype))
					target.GetModifiers(true).AddModifier(modifierPrototype, User, -1);
			}
		}

		/// <summary>
		/// A pooled payload from the user's team with each of the prototype's damage types: the
		/// skill's AttackBase for the type plus the source's AttackBonus, times the user's attribute
		/// multiplier for types that have an attribute, times damageMultiplier. The caller frees it.
		/// </summary>
		protected DamagePayload InstanceDamagePayload(float damageMultiplier, PayloadPropertySource source, bool isEnhanced)
		{
			Actor user = User;
			PropertyCollection bonusSource = (source == PayloadPropertySource.SkillOwner) ? Owner.Properties : user.Properties;
			DamagePayload payload = CombatManager.Instance.NewPayload(user, user.TeamPrefab);
			if (Prototype.PayloadPrefab == null)
				return payload;
			foreach (SkillPrototype.Payload entry in Prototype.PayloadPrefab)
			{
				PropertyParam param = new PropertyParam(entry.DamageTypePrefab);
				float damage = Properties.GetFloat(Property.AttackBase, param) + bonusSource.GetFloat(Property.AttackBonus, param);
				if (entry.DamageTypePrefab != null && entry.DamageTypePrefab.AttributePropertyDef != null)
					damage *= ProgressionManager.Instance.GetAttribDamageMultiplier(user);
				payload.AddDamage(entry.DamageTypePrefab, damage * damageMultiplier, isEnhanced);
			}
			return payload;
		}

		/// <summary>
		/// Plays the effect list: each entry's actor is made and placed as its EffectPos says
		/// (at the target actor, or at the user's cell when there is none), and its sound plays
		/// there. Returns the last effect actor made, or null.
		/// </summary>
		public Actor CreateEffect(Effect effect, Actor at)
		{
			List<SkillPrototype.EffectPrefab> effects = getEffects(effect);
			if (effects == null)
				return null;
			Actor place = (at != null) ? at : User;
			Actor created = null;
			foreach (SkillPrototype.EffectPrefab entry in effects)
			{
				if (entry.SoundPrefab != null)
					entry.SoundPrefab.Play(place.Coord);
				if (entry.ActorPrefab == null)
					continue;
				created = Actor.Create(new ActorSpec(entry.ActorPrefab), null);
				switch (entry.EffectPos)
				{
				case SkillPrototype.EffectPos.ActorCenter:
					created.Trans.SetParent(place.Trans, false);
					created.Trans.localPosition = place.CenterOfGravityLocal();
					break;
				case SkillPrototype.EffectPos.ActorMissilePoint:
					created.Trans.SetParent(place.Trans, true);
					created.Trans.position = place.GetMissilePointWorld();
					break;
				default:
					created.Trans.position = place.Trans.position;
					break;
				}
			}
			return created;
		}

		private List<SkillPrototype.EffectPrefab> getEffects(Effect effect)
		{
			switch (effect)
			{
			case Effect.OnStart:	return Prototype.OnStartEffects;
			case Effect.OnCast:		return Prototype.OnCastEffects;
			case Effect.OnHit:		return Prototype.OnHitEffects;
			case Effect.OnCombat:	return Prototype.OnCombatEffects;
			default:				return Prototype.OnCustomEffects01;
			}
		}
		#endregion
	}
}
