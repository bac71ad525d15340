/*
 * Applies a modifier to a target actor, or to the user when the target has no actor, and can also
 * apply it to the user. Payload combat can run first and may prevent the modifier. The duration
 * scales with the owner's rank. CanTarget rejects targets that already carry the modifier or
 * received it within a set number of turns. Connect effects on the user and the target show from
 * OnActionStarted until DoSkill or ClearCurrentAction hides them.
 */
using System;
using UnityEngine;
using AssemblyCSharp;

public class ModifierSkill : Skill
{
	/// <summary>
	/// Flags combined across the target and the user when both receive the modifier.
	/// </summary>
	[Flags]
	protected enum AddModifierResult
	{
		None = 0,
		TargetDied = 0x0001,
		ModifierAdded = 0x0002,
	}
	
	protected ModifierSkillPrototype m_modifierSkillPrototype;
	
	/// <summary>
	/// Id of the connect effect actor spawned on the target; Invalid while none is shown.
	/// </summary>
	private Actor.IID m_targetEffectId;
	
	public ModifierSkill(ModifierSkillPrototype prototype, Actor owner)
		: base(prototype, owner)
	{
		m_modifierSkillPrototype = prototype;
	}

	public override void ClearCurrentAction()
	{
		enableConnectEffects(false);
		
		base.ClearCurrentAction();
	}
	
	public override bool CanTarget(ref TargetQuery query)
	{
		base.CanTarget(ref query);
		
		// Can't target if we're already applied and we only want one instance.
		if (!m_modifierSkillPrototype.CanTargetModifierAlreadyPresent)
		{
			var target = query.Target.TargetActor;
			if (target != null)
			{
				var modifiers = target.GetModifiers(false);
				if (modifiers != null)
				{
					var modifier = modifiers.GetModifier(Actor.IID.Invalid, m_modifierSkillPrototype.ModifierPrototype);
					if (modifier != null)
					{
						query.Result.SetFlag(CanTargetResult.Flag.RestrictedBySkillLogic, true);
					}
				}
			}
		}
		
		// If modifier was recently applied to target, don't count it.
		if (m_modifierSkillPrototype.IgnoreTargetsWithModifierAppliedWithinTurnCount > 0)
		{
			var target = query.Target.TargetActor;
			if (target != null)
			{
				if (!m_modifierSkillPrototype.ModifierPrototype.TrackLastAppliedTurn)
				{
					Debug.LogErrorFormat("Modifier {0} does not track last applied turn, but skill {1} wants to know it", m_modifierSkillPrototype.ModifierPrototype, this);
				}

				var lastTurnKey = new PropertyParam(m_modifierSkillPrototype.ModifierPrototype);
				var lastTurnApplied = target.Properties.GetInt(Property.ModifierLastAppliedTurn, lastTurnKey);
				// A stored value of 0 counts as never applied. Example: applied on turn 10,
				// current turn 12 and a window of 2 give a diff of 2, which is inside the window,
				// so the target is restricted.
				if (lastTurnApplied > 0)
				{
					int currentTurn = ActionManager.Instance.CurrentTurn;
					int diff = currentTurn - lastTurnApplied;
					if (diff <= m_modifierSkillPrototype.IgnoreTargetsWithModifierAppliedWithinTurnCount)
					{
						query.Result.SetFlag(CanTargetResult.Flag.RestrictedBySkillLogic, true);
					}
				}
			}
		}
		
		return query.Result.IsSuccess();
	}

	public override ActionStartedResult OnActionStarted(ActionSkill action)
	{
		enableConnectEffects(true);
		
		return base.OnActionStarted(action);
	}

	public override TurnAction.Status DoSkill(TurnAction action, CombatTarget target, Interact.Method interactMethod)
	{
		enableConnectEffects(false);

		base.DoSkill(action, target, interactMethod);

		var trigger = m_modifierSkillPrototype.AddModifierTrigger;
		// Defaults to Cancelled, so OnDoSkill cancels the action when neither a death nor an added
		// modifier results; Custom leaves the action running.
		var actionResult = TurnAction.Status.Cancelled;

		switch (trigger)
		{
			case ModifierSkillPrototype.AddModTrigger.OnDoSkill:
				if (addModifier(target) != AddModifierResult.None)
				{
					actionResult = TurnAction.Status.Completed;
				}
				break;
			case ModifierSkillPrototype.AddModTrigger.Custom:
				actionResult = TurnAction.Status.Running;
				break;
			default:
				Debug.LogErrorFormat("Invalid add modifier trigger {0} for skill {1}", trigger, this);
				break;
		}
		
		return actionResult;
	}
	
	//
	// Helpers
	//

	private int getModifierDurationInTurns()
	{
		var rank = Owner.GetRank();
		var rankRatio = ProgressionManager.RankRatioToMax(rank, ProgressionManager.RankMaxContext.Effect);
		var min = m_modifierSkillPrototype.ModifierDurationInTurnsMin;
		var max = m_modifierSkillPrototype.ModifierDurationInTurnsMax;
		// Scales between min and max by rank: min 2, max 6 and ratio 0.75 give range 4, offset 3
		// and duration 5. A result of 0 falls back to the modifier prototype's default duration.
		var range = (float)(max - min);
		var offset = range * rankRatio;
		var duration = Mathf.Clamp(min + (int)offset, min, max);
		
		if (duration == 0)
		{
			duration = m_modifierSkillPrototype.ModifierPrototype.DurationInTurnsDefault;
		}
		
		return duration;
	}

	protected virtual AddModifierResult addModifier(CombatTarget target)
	{
		var targetActor = target.TargetActor;
		// A target with no actor applies the modifier to the user instead.
		if (targetActor == null)
		{
			targetActor = User;
		}
		
		var result = addModifierToActor(targetActor);

		// A second application to the user is skipped when the user is already the target, and for
		// special-quality targets unless those are allowed.
		if (m_modifierSkillPrototype.AlsoApplyToSource && targetActor != User)
		{
			if (m_modifierSkillPrototype.AllowSpecialQualityTargets || !targetActor.IsSpecialQuality())
			{
				result |= addModifierToActor(User);
			}
		}
		
		return result;
	}
	
	protected virtual void onModifierAddedToActor(Actor actor, Modifier modifier)
	{
	}

	private AddModifierResult addModifierToActor(Actor targetActor)
	{
		if (targetActor == null)
		{
			return AddModifierResult.None;
		}

		CreateEffect(Effect.OnHit, targetActor);

		var combatResult = Combat.Result.None;
		
		// Payload combat runs only against actors other than the user. A death blocks the
		// modifier, and a HaltSpecialEffectCombat result skips it without setting any flag.
		if (m_modifierSkillPrototype.PayloadPrefab.Count > 0 && targetActor != User)
		{
			var target = new CombatTarget(targetActor);
			combatResult = DoCombat(target, 1f, Combat.CombatFlag.None);
		}

		var result = AddModifierResult.None;

		if ((combatResult & Combat.Result.Died) != 0)
		{
			result |= AddModifierResult.TargetDied;
		}
		else if ((combatResult & Combat.Result.HaltSpecialEffectCombat) == 0)
		{
			var modifierPrototype = m_modifierSkillPrototype.ModifierPrototype;
			if (modifierPrototype != null)
			{
				// An immune actor gets floating text instead of the modifier, and no flag is set.
				if (targetActor.HasModifierImmunity(modifierPrototype))
				{
					FloatyManager.Instance.NewText(targetActor, FloatyManager.TextId.Immune);
				}
				else
				{
					var modifiers = targetActor.GetModifiers(true);
					if (modifiers == null)
					{
						Debug.LogErrorFormat("Unable to get modififers for {0}", targetActor);
					}
					else
					{
						var durationInTurns = getModifierDurationInTurns();
						var newModifier = modifiers.AddModifier(modifierPrototype, Owner, durationInTurns);
						if (newModifier != null)
						{
							result |= AddModifierResult.ModifierAdded;
							onModifierAddedToActor(targetActor, newModifier);
						}
					}
				}
			}
		}

		return result;
	}
	
	private void enableConnectEffects(bool show)
	{
		var userWardrobe = User.Wardrobe;
		if (userWardrobe != null && m_modifierSkillPrototype.ConnectEffectAtSource != null)
		{
			if (show)
			{
				userWardrobe.ShowEffect(User.Id, m_modifierSkillPrototype.ConnectEffectAtSource);
			}
			else
			{
				userWardrobe.HideEffect(User.Id, m_modifierSkillPrototype.ConnectEffectAtSource);
			}
		}
		
		if (show)
		{
			var targetActor = Target.TargetActor;
			// A target effect is created only while none is tracked, so repeated show calls do not
			// stack effects.
			if (targetActor != null && m_targetEffectId == Actor.IID.Invalid)
			{
				var connectEffect = CreateEffect(Effect.OnCustom01, targetActor);
				if (connectEffect != null)
				{
					if (m_targetEffectId != Actor.IID.Invalid)
					{
						var prevConnectEffect = ActorManager.Instance.GetActor(m_targetEffectId);
						Debug.LogErrorFormat("Expected invalid id but found {0} with id {1} for target connect effect {2}", prevConnectEffect, m_targetEffectId, this);
						if (prevConnectEffect != null)
						{
							prevConnectEffect.Destroy();
						}
					}
					m_targetEffectId = connectEffect.Id;
				}
			}
		}
		else if (m_targetEffectId != Actor.IID.Invalid)
		{
			// Hiding destroys the tracked effect if it still exists and always resets the id.
			var prevConnectEffect = ActorManager.Instance.GetActor(m_targetEffectId);
			if (prevConnectEffect != null)
			{
				prevConnectEffect.Destroy();
			}
			m_targetEffectId = Actor.IID.Invalid;
		}
	}
}
