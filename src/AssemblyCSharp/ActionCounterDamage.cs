/*
 * Deals a fixed amount of counter damage from the acting actor to one target, as a blocking action
 * that costs no action points. Initialize stores the amount and the target's id, and Start looks
 * the target up again by that id, builds a payload with only the counter damage type, runs it
 * through the target's combat and completes at once.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class ActionCounterDamage : TurnAction
    {
        public ActionCounterDamage()
        {
        }

        public override void ReturnToPool( ActionManager actionManager )
        {
            actionManager.ActionCounterDamagePool.Free( this );
        }

        public override void Reset()
        {
            m_damage = 0.0f;
            m_targetId = global::Actor.IID.Invalid;
            base.Reset();
        }

        public virtual bool Initialize( IID actionId, Actor source, Actor target, float damage )
        {
            // The base initialize runs first, so a target that is missing, dead or has no Combat
            // makes this return false after the base state has already been set.
            if ( !initialize( actionId, source, ActionPointCost.None, Run.Blocking ) )
            {
                return false;
            }

            if ( null == target || !target.IsAlive() || null == target.Combat )
            {
                return false;
            }

            m_damage = damage;
            // Only the id is kept, so Start resolves the target afresh and finds nothing if the
            // actor has been removed in the meantime.
            m_targetId = target.Id;
            return true;
        }
        public override Status Start( ActionManager actionManager )
        {
            base.Start( actionManager );

            Actor target = ActorManager.Instance.GetActor( m_targetId );
            if ( null == target )
            {
                Debug.LogError( string.Format( "Unable to find target {0} for counter damage action {1}", m_targetId, this ) );
            }
            else
            {
                CombatManager cm = CombatManager.Instance;
                // The payload comes from the combat manager and is freed right after DoCombat, so
                // it must not be kept past this block.
                DamagePayload counterDamagePayload = cm.NewPayload(null, Actor.TeamPrefab);
                counterDamagePayload.AddDamage( cm.CounterDamageTypePrefab, m_damage, false );

                target.Combat.DoCombat( Actor, null, counterDamagePayload, Combat.CombatFlag.None );
                counterDamagePayload.Free();
            }
            // Completed is returned even when the target lookup failed, so the action never stays
            // running.
            return Status.Completed;
        }

        private float           m_damage;
        private global::Actor.IID m_targetId;
    };
}
