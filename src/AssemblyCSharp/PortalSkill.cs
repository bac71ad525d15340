/*
 * Opens a portal on the caster's cell and fades the caster out through it or in from it. DoSkill
 * spawns the portal and keeps the action running. The portal's opened callback starts a fade that
 * lasts half the sustain time. The closed callback completes the action, then destroys the caster
 * when entering or ends the emerge state when exiting, and finally destroys the portal. From
 * OnActionStarted, an exiting caster stays hidden and protected until the portal closes or the
 * action is cleared.
 */
using System;

namespace AssemblyCSharp
{
	public class PortalSkill : Skill
	{
		private PortalSkillPrototype m_portalSkillPrototype;
		
		/// <summary>
		/// Delegates built once and handed to every portal this skill opens.
		/// </summary>
		private Portal.Callback m_onPortalOpened;
		private Portal.Callback m_onPortalClosed;
		/// <summary>
		/// Whether the emerge properties are currently applied; keeps each increment paired with
		/// one decrement.
		/// </summary>
		private bool m_emerging;

		public PortalSkill(PortalSkillPrototype prototype, Actor owner)
			: base(prototype, owner)
		{
			m_portalSkillPrototype = prototype;
			
			m_onPortalOpened = onPortalOpened;
			m_onPortalClosed = onPortalClosed;
		}

		public override ActionStartedResult OnActionStarted(ActionSkill action)
		{
			// An exiting caster starts invisible, invulnerable and untargetable until the portal
			// closes or the action ends (ClearCurrentAction).
			if (m_portalSkillPrototype.PortalBehavior == PortalSkillPrototype.Behavior.ExitPortal)
			{
				User.FadableSetAlpha(0f);
				setEmergeProperties(true);
			}
			
			return base.OnActionStarted(action);
		}

		public override TurnAction.Status DoSkill(TurnAction action, CombatTarget target, Interact.Method interactMethod)
		{
			base.DoSkill(action, target, interactMethod);
			
			// With no prefab, or when the portal actor cannot be created, the skill completes at
			// once and neither callback fires.
			if (m_portalSkillPrototype.PortalPrefab != null)
			{
				var spec = new ActorSpec(m_portalSkillPrototype.PortalPrefab);
				var portalActor = User.Map.CreateActorAtCoord(spec, User.Coord);
				if (portalActor != null)
				{
					var portal = portalActor.GetComponent<Portal>();
					
					var closeSettings = new Portal.OpenCloseSettings();
					closeSettings.OpenSustainTime = TimeSpan.FromSeconds(m_portalSkillPrototype.PortalOpenSustainTimeInSeconds);
					closeSettings.OnOpened = m_onPortalOpened;
					closeSettings.OnClosed = m_onPortalClosed;
					closeSettings.OpenSoundLoopEnabled = true;
					
					portal.OpenClose(closeSettings);

					return TurnAction.Status.Running;
				}
			}
			
			return TurnAction.Status.Completed;
		}

		public override void ClearCurrentAction()
		{
			if (m_emerging)
			{
				// Restores full visibility and removes the protection when the action ends before
				// the portal has closed.
				User.FadableSetAlpha(1f);
				setEmergeProperties(false);
			}
			base.ClearCurrentAction();
		}

		private void onPortalOpened(Portal portal, object userParam)
		{
			var fadeSettings = new FadableManager.FadeSettings();
			// Half the sustain time: a sustain of 1 second gives a 0.5 second fade.
			fadeSettings.FadeTime = TimeSpan.FromSeconds(m_portalSkillPrototype.PortalOpenSustainTimeInSeconds * 0.5f);

			if (m_portalSkillPrototype.PortalBehavior == PortalSkillPrototype.Behavior.EnterPortal)
			{
				FadableManager.Instance.AlphaOut(User, fadeSettings);
			}
			else
			{
				FadableManager.Instance.AlphaIn(User, fadeSettings);
			}
		}

		private void onPortalClosed(Portal portal, object userParam)
		{
			completeAction(true);
			
			if (m_portalSkillPrototype.PortalBehavior == PortalSkillPrototype.Behavior.EnterPortal)
			{
				User.Destroy();
			}
			else
			{
				setEmergeProperties(false);
			}
			
			portal.Actor.Destroy();
		}

		private void setEmergeProperties(bool set)
		{
			// A repeated call with the same value does nothing, so the property counts rise and
			// fall only once per emerge.
			if (set == m_emerging)
				return;
			m_emerging = set;
			if (set)
			{
				User.Properties.Increment(Property.Invulnerable);
				User.Properties.Increment(Property.SkillTargetRestricted);
			}
			else
			{
				User.Properties.Decrement(Property.Invulnerable);
				User.Properties.Decrement(Property.SkillTargetRestricted);
			}
		}
	}
}
