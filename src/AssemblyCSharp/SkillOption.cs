/*
 * Pairs a skill with a combat target and a priority, and works out how the target reacts to the
 * skill. The constructor sets the affinity in falling order: Immune if the target is immune to the
 * skill's prototype or to any of its damage types, else Resistance, else Weakness, else None.
 * CompareAgainst ranks two options by priority, then, only when both aim at the same target actor,
 * by affinity. SkillDecisions uses this ranking to drop options that are worse and to refuse new
 * ones that are worse.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public struct SkillOption
    {
        public enum Comparison
        {
            Same = 0,
            BetterThan = 1,
            WorseThan = 2,
        }

        /// <summary>
        /// Values are compared numerically, so High ranks above Normal, and Normal above Low.
        /// </summary>
        public enum Priority
        {
            Low               = 100,
            Normal            = 200,
            High              = 300,
        }

        /// <summary>
        /// A higher value is better for the attacker: Weakness at 400 beats None, Resistance and
        /// Immune.
        /// </summary>
        public enum Affinity
        {
            Immune     = 100,
            Resistance = 200,
            None       = 300,
            Weakness   = 400,
        };

        public static SkillOption Invalid;

        /// <summary>
        /// When the target has no actor, the affinity stays None and no lists are taken from the
        /// pool. Each pooled list taken here is freed again on its own branch before the
        /// constructor returns.
        /// </summary>
        public SkillOption( Skill skill, CombatTarget target, Priority priority )
        {
            m_skill = skill;
            m_target = target;
            m_priority = priority;
            m_targetAffinity = Affinity.None;
            if ( target.TargetActor != null )
            {
                PooledList<DamageType> usedDamageTypes = CombatManager.Instance.ListPool.New<DamageType>();
                skill.Prototype.GetPayloadDamageTypes( usedDamageTypes );

                PooledList<SkillPrototype> targetSkillImmunities = CombatManager.Instance.ListPool.New<SkillPrototype>();
                PooledList<DamageType> targetImmunities = CombatManager.Instance.ListPool.New<DamageType>();
                target.TargetActor.GetSkillImmunity( targetSkillImmunities, true );
                target.TargetActor.GetDamageImmunity( targetImmunities );
                // Immunity to the whole skill prototype or to any single damage type in the
                // payload makes the option Immune; resistance and weakness are checked only after
                // that.
                if ( targetSkillImmunities.Contains( m_skill.Prototype ) || targetImmunities.ContainsAnyOf( usedDamageTypes ) )
                {
                    m_targetAffinity = Affinity.Immune;
                }
                else
                {
                    PooledList<DamageType> targetResistances = CombatManager.Instance.ListPool.New<DamageType>();
                    target.TargetActor.GetDamageResistance( targetResistances );
                    if ( targetResistances.ContainsAnyOf( usedDamageTypes ) )
                    {
                        m_targetAffinity = Affinity.Resistance;
                    }
                    else
                    {
                        PooledList<DamageType> targetWeaknesses = CombatManager.Instance.ListPool.New<DamageType>();
                        target.TargetActor.GetDamageWeakness( targetWeaknesses );
                        if ( targetWeaknesses.ContainsAnyOf( usedDamageTypes ) )
                        {
                            m_targetAffinity = Affinity.Weakness;
                        }
                        targetWeaknesses.Free();
                    }
                    targetResistances.Free();
                }
                targetSkillImmunities.Free();
                targetImmunities.Free();
                usedDamageTypes.Free();
            }
        }

        public Skill Skill
        {
            get { return m_skill; }
            set { m_skill = value; }
        }

        public CombatTarget Target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        public Affinity TargetAffinity
        {
            get { return m_targetAffinity; }
            set { m_targetAffinity = value; }
        }

        public Priority OptionPriority
        {
            get { return m_priority; }
        }

        /// <summary>
        /// Returns the result from this option's side: BetterThan means this option beats other.
        /// Example: same target, this option Resistance (200), other Weakness (400) gives
        /// WorseThan. Options of equal priority aimed at different targets always give Same.
        /// </summary>
        public Comparison CompareAgainst( SkillOption other )
        {
            if ( m_priority < other.m_priority )
            {
                return Comparison.WorseThan;
            }
            else if ( m_priority > other.m_priority )
            {
                return Comparison.BetterThan;
            }

            // Affinity is compared only for one and the same target actor, because reactions of
            // different targets say nothing about which option is better.
            if ( null != Target.TargetActor && Target.TargetActor == other.Target.TargetActor )
            {
                if ( m_targetAffinity < other.m_targetAffinity )
                {
                    return Comparison.WorseThan;
                }
                else if ( m_targetAffinity > other.m_targetAffinity )
                {
                    return Comparison.BetterThan;
                }
            }

            //the skill options are the same
            return Comparison.Same;
        }

        private Skill               m_skill;
        private CombatTarget        m_target;
        private Affinity            m_targetAffinity;
        private Priority            m_priority;
    }
}
