/*
 * A modifier that absorbs incoming damage using shield points held in its own properties, and
 * shows orb effects on the owner when enabled, hit and collapsed. OnAttacked removes damage from
 * the payload up to the remaining points, updates ShieldPointsPercentRemaining and disables the
 * modifier once no points remain; playEffect chooses the orb prefab by trigger and its color from
 * the remaining percent.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class ShieldModifier : Modifier
	{
		private enum EffectTrigger
		{
			OnEnabled,
			OnHit,
			OnCollapsed,
		}

		//private 
		private ShieldModifierPrototype m_shieldModPrototype;

		//functions
		public ShieldModifier(Modifier parentModifier, ModifierCollection parentCollection, ShieldModifierPrototype prototype, Actor source, int durationInTurns)
			: base(parentModifier, parentCollection, prototype, source, durationInTurns)
		{
			m_shieldModPrototype = prototype;

			// set the shield remaining percent
			Properties.SetFloat(Property.ShieldPointsPercentRemaining, 1.0f);
		}

		/// <summary>
		/// Plays the enable orb before the base records the turn; disabling only runs the base.
		/// </summary>
		protected override void onModifierEnabled(bool enable)
		{
			if (enable)
			{
				playEffect(EffectTrigger.OnEnabled);
			}

			base.onModifierEnabled(enable);
		}

		/// <summary>
		/// Critical is checked first: with low 0.5 and critical 0.2, 0.3 gets the low color, 0.1
		/// the critical one, and anything above 0.5 the default-constructed color.
		/// </summary>
		private void playEffect(EffectTrigger trigger, float shieldRemainingPercent = 1.0f)
		{
			if (Owner.IsInWorld())
			{
				Actor effectPrefab = null;
				switch (trigger)
				{
					case EffectTrigger.OnEnabled:		effectPrefab = m_shieldModPrototype.OrbOnEnabledPrefab; break;
					case EffectTrigger.OnHit: 			effectPrefab = m_shieldModPrototype.OrbOnHitPrefab; break;
					case EffectTrigger.OnCollapsed:		effectPrefab = m_shieldModPrototype.OrbOnCollapsedPrefab; break;
				}

				Color orbColor = new Color();

				if (shieldRemainingPercent <= m_shieldModPrototype.ThresholdPercentCritical)
				{
					orbColor = m_shieldModPrototype.ColorShieldCritical;
				}
				else if (shieldRemainingPercent <= m_shieldModPrototype.ThresholdPercentLow)
				{
					orbColor = m_shieldModPrototype.ColorShieldLow;
				}

				ShieldOrb orb = ShieldOrb.CreateOrb(Owner, effectPrefab, orbColor);

				if (orb != null)
				{
					// Clean up leftover orbs in owner's inventory
					Inventory inventory = orb.Actor.InventoryLocation.Inventory;
					// Other orbs from this prototype's three prefabs in the new orb's inventory
					// are cancelled, leaving only the newest.
					if (inventory != null)
					{
						foreach (Actor containedActor in inventory.EnumerateActors())
						{
							if (containedActor == orb.Actor)
							{
								continue;
							}

							if (containedActor.ParentPrefab == m_shieldModPrototype.OrbOnCollapsedPrefab ||
								containedActor.ParentPrefab == m_shieldModPrototype.OrbOnEnabledPrefab ||
								containedActor.ParentPrefab == m_shieldModPrototype.OrbOnHitPrefab)
							{
								ShieldOrb existingOrb = containedActor.GetComponent<ShieldOrb>();
								if (existingOrb != null)
								{
									existingOrb.CancelAndDestroy();
								}
							}
						}
					}
				}
			}
		}

		public override Combat.Result OnAttacked(Actor source, Actor instrument, DamagePayload incomingDamage, Combat.CombatFlag flags = Combat.CombatFlag.None)
		{
			// use the parent first
			Combat.Result result = base.OnAttacked(source, instrument, incomingDamage, flags);

			// get the current shield points
			float shieldPoints = Properties.GetFloat(Property.ShieldPointsRemaining);

			// is there any shield left?
			if (shieldPoints > 0)
			{
				// and we did some damage
				float appliedDamage = incomingDamage.RemoveDamageEqually(shieldPoints);
				// Example: 10 points, max 20 and 4 damage applied give 6 points and 0.3 remaining,
				// which plays a hit orb in the low color.
				if (appliedDamage > 0)
				{
					// reduce shields
					shieldPoints = Mathf.Max(shieldPoints - appliedDamage, 0);

					float shieldPointsMax = Properties.GetFloat(Property.ShieldPointsMax);

					// update shield %
					float shieldPercentRemaining = shieldPoints / shieldPointsMax;

					Properties.SetFloat(Property.ShieldPointsPercentRemaining, shieldPercentRemaining);

					// add flags
					result |= Combat.Result.Defended;
					result |= Combat.Result.Shielded;

					if (shieldPoints > 0)
					{
						// create hit orb
						playEffect(EffectTrigger.OnHit, shieldPercentRemaining);
					}
				}
			}

			// Also true when the shield was already empty on entry, so an exhausted shield
			// collapses on the next attack even without damage applied.
			if (shieldPoints <= 0)
			{
				// create collapse orb
				playEffect(EffectTrigger.OnCollapsed, 0);

				Enable(false);
			}

			return result;
		}
	}
}
