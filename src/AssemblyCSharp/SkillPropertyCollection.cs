/*
 * Property collection for a skill that takes some values from elsewhere. Rank is read from the
 * skill owner's properties. AttackBase for a damage type is computed from that rank, the owner's
 * attack multiplier and the damage scale of the matching payload. Every other property falls
 * through to the base collection.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
	public class SkillPropertyCollection : PropertyCollection
	{
		private Skill m_skill;
		
		public SkillPropertyCollection(Skill skill) : base(skill)
		{
			m_skill = skill;
		}
		
		protected override bool retrieveValueInt(out int value, PropertyDefinition propertyDef,
			int propertyKey, PropertyParam param0, PropertyParam param1)
		{
			switch (propertyDef.Enum)
			{
			case Property.Rank:
				// Passes the same params on to the owner, so the skill supplies no rank of its own
				// here.
				return (m_skill.Owner.Properties.TryGetInt(out value, propertyDef.Enum, param0, param1));
			default:
				return base.retrieveValueInt (out value, propertyDef, propertyKey, param0, param1);
			}
		}
		
		protected override bool retrieveValueFloat(out float value, PropertyDefinition propertyDef,
			int propertyKey, PropertyParam param0, PropertyParam param1)
		{
			switch (propertyDef.Enum)
			{
			case Property.AttackBase:
			{
				value = 0f;
				// AttackBase needs a DamageType in param0; anything else is logged and reported as
				// not found.
				DamageType damageType = param0.Prefab as DamageType;
				if (damageType == null) {
					Debug.LogErrorFormat("Expected damage type for param0, but found {0} for skill {1} property collection", param0.Prefab, m_skill);
					return false;
				}
				SkillPrototype.Payload payload = m_skill.Prototype.GetPayloadByDamageType(damageType);
				if (payload == null) {
					// A skill with no payload for this damage type reports the value as not found
					// rather than as zero.
					return false;
				}
				float attackMultiplier = m_skill.Owner.GetAttackMultiplier();
				if (attackMultiplier == 0f) {
					Debug.LogErrorFormat("Skill {0} owner {1} has attack multiplier of 0 and will do no damage",
						m_skill, m_skill.Owner);
				}
				if (this != m_skill.Properties)
				{
					Debug.LogErrorFormat("PropertyCollection mismatch. A={0}, B={1}", this, m_skill.Properties);
				}
				int rank = GetInt(Property.Rank);
				ProgressionManager pMan = ProgressionManager.Instance;
				// Example: a rank damage of 20 and a DamageScale of 0.5 give 10; a zero multiplier
				// is logged above but the value is still computed.
				value = pMan.GetDamageAtRank(rank, attackMultiplier) * payload.DamageScale;
				return true;
			}
			default:
				return base.retrieveValueFloat(out value, propertyDef, propertyKey, param0, param1);
			}
		}
	}
}
