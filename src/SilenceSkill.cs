/*
 * Runs a silence cast as a timed action. OnActionStarted records the target and shows the cast
 * effects, then DoSkill plays a looping magic animation and schedules a callback after the
 * prototype's loop time. When that callback fires, it plays the end animation, adds the modifier
 * to the recorded target, shows a floating text if one was added, and completes the action.
 * ClearCurrentAction cancels a callback that is still pending, hides the source effect and resets
 * the target. The target stored by OnActionStarted is the state DoSkill and the callback rely on,
 * so it must be called first.
 */
using System;
using UnityEngine;
using Assets.Events;
using WardrobeExt;

public class SilenceSkill : ModifierSkill
{
    private SilenceSkillPrototype m_silencePrototype;
    private EventScheduler.EventCallback m_onAnimLoopComplete;
    private EventScheduler.EventHandle m_animLoopCompleteEvent;
    private AssemblyCSharp.CombatTarget m_currentTarget;

    public SilenceSkill(SilenceSkillPrototype prototype, Actor owner)
        : base(prototype, owner)
    {
        m_silencePrototype = prototype;

        // The delegate is created once and stored, so every AddEvent call passes the same callback
        // instance.
        m_onAnimLoopComplete = onAnimLoopComplete;
    }

    public override bool CanTarget(ref TargetQuery query)
    {
        // The base result is ignored here because its flags build up in query.Result, which is
        // read on return.
        base.CanTarget(ref query);

        // Only AI users skip actors that are already silenced; other users can still pick them.
        if (User.AI != null)
        {
            Actor targetActor = query.Target.TargetActor;
            if (targetActor != null)
            {
                if (targetActor.IsSilenced())
                {
                    query.Result.SetFlag(CanTargetResult.Flag.RestrictedBySkillLogic, true);
                }
            }
        }

        return query.Result.IsSuccess();
    }

    public override ActionStartedResult OnActionStarted(AssemblyCSharp.ActionSkill action)
    {
        // This is the target that the loop callback later silences and that showRingEffects uses,
        // so it is set before the effects are shown.
        m_currentTarget = action.Target;

        showRingEffects(true);

        return base.OnActionStarted(action);
    }

    public override AssemblyCSharp.TurnAction.Status DoSkill(AssemblyCSharp.TurnAction action, AssemblyCSharp.CombatTarget target, AssemblyCSharp.Interact.Method interactMethod)
    {
        base.DoSkill(action, target, interactMethod);

        User.PlayAnimation(AssemblyCSharp.Anim.Id.Magic_Loop_01_Loop, 0f, 1f);

        // With the default AnimLoopTimeInSeconds of 1.5, the callback fires 1.5 seconds after the
        // loop starts; returning Running keeps the action open until the callback calls
        // completeAction.
        m_animLoopCompleteEvent = EventScheduler.Instance.AddEvent(TimeSpan.FromSeconds(m_silencePrototype.AnimLoopTimeInSeconds), null, m_onAnimLoopComplete, null, false);

        return AssemblyCSharp.TurnAction.Status.Running;
    }

    private void onAnimLoopComplete(object param)
    {
        // The handle is cleared because the event has already fired, so ClearCurrentAction does
        // not try to remove it.
        m_animLoopCompleteEvent.Clear();

        User.PlayAnimation(AssemblyCSharp.Anim.Id.Magic_Loop_01_End, 0f, 1f);

        var addModiferResult = addModifier(m_currentTarget);
        // The floating text appears only when the ModifierAdded bit is set in the result.
        if ((addModiferResult & AddModifierResult.ModifierAdded) != 0)
        {
            FloatyManager.Instance.NewText(m_currentTarget.TargetActor, FloatyManager.TextId.Silenced);
        }

        completeAction(true);
    }

    public override void ClearCurrentAction()
    {
        // Removal happens only if the loop has not finished, for example when the action is
        // interrupted mid-cast.
        if (m_animLoopCompleteEvent.IsValid())
        {
            EventScheduler.Instance.RemoveEvent(ref m_animLoopCompleteEvent);
        }

        showRingEffects(false);

        // The target is reset so that a later action cannot reuse a stale target.
        m_currentTarget = AssemblyCSharp.CombatTarget.Invalid;

        base.ClearCurrentAction();
    }

    private void showRingEffects(bool show)
    {
        var wardrobe = User.Wardrobe;
        // The source effect is toggled only when both the wardrobe and the prototype effect exist.
        if (wardrobe != null && m_silencePrototype.CastEffectAtSource != null)
        {
            if (show)
            {
                wardrobe.ShowEffect(User.Id, m_silencePrototype.CastEffectAtSource, Color.clear);
            }
            else
            {
                wardrobe.HideEffect(User.Id, m_silencePrototype.CastEffectAtSource);
            }
        }

        // The target-side effect is created only when showing; hiding has no matching removal
        // step.
        if (show)
        {
            var targetActor = m_currentTarget.TargetActor;
            if (targetActor != null)
            {
                CreateEffect(Effect.OnCustom01, m_currentTarget.TargetActor);
            }
        }
    }

    public override void OnAnimationEvent(AssemblyCSharp.Anim.Id animId, AssemblyCSharp.Anim.Event animEvent)
    {
        base.OnAnimationEvent(animId, animEvent);
    }
}
