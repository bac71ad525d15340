using System;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// This collection differs from the default PropertyCollection in that the
	/// base value of some properties are derived from the actor's characteristics,
	/// such as rank, etc.
	/// </summary>
	public class ActorPropertyCollection : PropertyCollection
	{
		protected Actor m_actor;

		public ActorPropertyCollection(Actor actor) :
			base(actor)
		{
			m_actor = actor;
		}

		public override float Variance
		{
			get
			{
				// Equipment reports its own Variance; every other actor uses the base value.
				Equipment equip = m_actor as Equipment;
				if(equip != null)
				{
					return equip.Variance;
				}
				return base.Variance;
			}
		}

		/// <summary>
		/// Returning true means value was computed here. Defense for non-followers, or for
		/// followers without an owner player, falls through to the base lookup.
		/// </summary>
		protected override bool retrieveValueFloat(out float value, PropertyDefinition propertyDef, int propertyKey, PropertyParam param0, PropertyParam param1) 
		{
			switch(propertyDef.Enum)
			{
				case Property.Defense:
				{
					// Followers calculate their defense from their owner.
					// Therefore if this actor is a follower we should calculate it for them.
					Follower follower = m_actor as Follower;
					if(follower != null)
					{
						Player owner = follower.GetOwnerPlayer();
						if(owner != null)
						{
							// Uses the owner's Defense with the same parameters, so a follower
							// always matches its player.
							value = owner.Properties.GetFloat(Property.Defense, param0, param1);
							return true;
						}
					}
				} break;
				case Property.DefenseBase:
				{
					value = propertyDef.DefaultFloatValue;

					// A multiplier or rank of 0 or less returns false with the default value, and
					// the base lookup is not tried.
					float defenseMult = m_actor.GetDefenseMultiplier();
					if(defenseMult > 0.0f)
					{
						if(m_actor.Properties != this)
						{
							Debug.LogError("Expected property collection match. this="+this+", m_actor.Properties="+m_actor.Properties);
						}
						// lessen compound math and grab rank ourselves since we have a base collection (not entity collection)
						int rank = GetInt(Property.Rank);
						if(rank > 0)
						{
							// Defense base follows the damage curve at this rank, scaled by the
							// actor's defense multiplier.
							value = ProgressionManager.Instance.GetDamageAtRank(rank, defenseMult);
							return true;
						}
					}
					return false;
				} 
				case Property.BlockChanceBaseOfRank:
				{
					value = propertyDef.DefaultFloatValue;

					// This is only allowed on shields.
					if(m_actor.IsA(ActorManager.Instance.ShieldActorClassPrefab))
					{
						int rank = m_actor.GetRank();
						if(rank > 0)
						{
							CombatManager combatManager = CombatManager.Instance;
							value = combatManager.GetBlockChanceByRank(rank, m_actor.Properties.Variance);
							return true;
						}
					}
					return false;
				}
			}
			return base.retrieveValueFloat(out value, propertyDef, propertyKey, param0, param1);
		}
	}
}
