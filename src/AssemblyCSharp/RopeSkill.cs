using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// A skill that casts ropes: each rope's end travels from its source to its target, and the
	/// skill hears once when it gets there. What the ropes do is the subclass's.
	/// </summary>
	public abstract class RopeSkill : Skill
	{
		private const float kRopeSpeedInTilesPerSecond = 8f;

		private List<Rope> m_ropes = new List<Rope>();
		private Tween.TweenCallback m_onRopeArrived;

		protected RopeSkill(SkillPrototype prototype, Actor owner)
			: base(prototype, owner)
		{
			m_onRopeArrived = onRopeArrived;
		}

		/// <summary>
		/// The end starts at the source's anchor and travels to the target actor's centre, or to
		/// the target cell, at kRopeSpeedInTilesPerSecond times the speed multiplier. Null, with an
		/// error, without a source or a valid target.
		/// </summary>
		protected Rope createRope(Rope.CreateSettings settings)
		{
			CombatTarget target = settings.CombatTarget;
			if (settings.Source == null || !target.IsValid())
			{
				Debug.LogErrorFormat("Skill {0} cannot cast a rope from {1} to {2}", this, settings.Source, target);
				return null;
			}
			if (!settings.MultiRopes)
			{
				foreach (Rope other in m_ropes)
				{
					other.Complete();
				}
			}
			for (int i = m_ropes.Count - 1; i >= 0; i--)
			{
				if (m_ropes[i].AnchorEnd == null)
					m_ropes.RemoveAt(i);
			}

			Vector3 start = settings.Source.GetMissilePointWorld();
			Vector3 end = (target.TargetActor != null) ? target.TargetActor.CenterOfGravityWorld() : target.TargetMap.MapToWorld(target.TargetCoord);
			Actor anchorEnd = new GameObject("Rope end").AddComponent<Actor>();
			anchorEnd.ChangeMap(target.TargetMap, MapCoord.Invalid);
			anchorEnd.SetStatus(Actor.Status.DisableRevealing, settings.DisableReveal);
			anchorEnd.Trans.position = start;

			float seconds = Vector3.Distance(start, end) / (kRopeSpeedInTilesPerSecond * settings.SpeedMultiplier);
			Rope rope = new Rope(anchorEnd, end, seconds, m_onRopeArrived);
			m_ropes.Add(rope);
			return rope;
		}

		/// <summary>
		/// Told once for each rope whose end reached its target.
		/// </summary>
		protected abstract void onReachedTarget(Rope rope, object userParam);

		private void onRopeArrived(Tween tween, object param)
		{
			onReachedTarget((Rope)param, null);
		}
	}
}
