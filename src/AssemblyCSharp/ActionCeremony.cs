/*
 * Runs a ceremony object as a blocking turn action and can kill the acting actor when it ends.
 * Initialize clones the ceremony prefab and binds it to the actor and this action. Start waits
 * while another ceremony is running, then starts this one. Completing or cancelling stops and
 * destroys the clone and, if requested, kills the actor with the stored killer. Reset destroys any
 * clone that is still left before the action goes back to the ceremony pool.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class ActionCeremony : TurnAction
    {
        public ActionCeremony()
        {
        }

        public Ceremony Ceremony
        {
            get { return m_ceremony; }
        }

        public override void ReturnToPool( ActionManager actionManager )
        {
            actionManager.ActionCeremonyPool.Free( this );
        }

        public override void Reset()
        {
            if ( null != m_ceremony )
            {
                // Detaching first takes the clone out of its parent's hierarchy right away,
                // because Unity's Destroy only removes the object at the end of the frame.
                m_ceremony.transform.parent = null;
                Object.Destroy( m_ceremony.gameObject );
                m_ceremony = null;
            }
            base.Reset();
        }

        /// <summary>
        /// Returns false without touching state when actor or prefab is null. Otherwise it spawns a
        /// fresh clone for each use, so a pooled action never reuses a ceremony object, and it
        /// registers as blocking at a cost of one action point.
        /// </summary>
        public bool Initialize( IID actionId, Actor actor, Ceremony ceremonyPrefab, bool killActorOnComplete, Actor killer )
        {
            if ( null == actor )
            {
                Debug.LogError( "Expected actor" );
                return false;
            }
            if ( null == ceremonyPrefab )
            {
                Debug.LogError( "Expected ceremony prefab" );
                return false;
            }

            m_killActorOnComplete = killActorOnComplete;
            m_killer = killer;
            m_ceremony = Object.Instantiate( ceremonyPrefab );
            m_ceremony.InitializeCeremony( actor, this, ceremonyPrefab );

            return initialize( actionId, actor, ActionPointCost.One, Run.Blocking );
        }

        protected override void cancelOrCompleteCommon( bool warnIfUntracked )
        {
            if ( null != m_ceremony )
            {
                m_ceremony.StopCeremony();
                Object.Destroy( m_ceremony.gameObject );
                m_ceremony = null;
            }

            // The actor and killer are read before the base call, and the kill runs after it, so
            // the action finishes its own cancel or complete handling before the actor dies.
            Actor killActor = null;
            Actor killer = null;
            if ( m_killActorOnComplete )
            {
                killActor = Actor;
                killer = m_killer;
            }
            base.cancelOrCompleteCommon( warnIfUntracked );

            if ( null != killActor )
            {
                // The status is set before Kill so that the death goes through the
                // immediate-destroy path.
                killActor.SetStatus( global::Actor.Status.DestroyImmediateOnDie, true );
                killActor.Kill( killer, Combat.ChangeHealthFlags.None );
            }
        }

        public override Status Start( ActionManager actionManager )
        {
            // Only one ceremony may play at a time, so this one reports Waiting and starts nothing
            // until the running ceremony has ended.
            if ( ActionManager.Instance.IsCeremonyRunning() )
            {
                return Status.Waiting;
            }
            base.Start( actionManager );

            m_ceremony.StartCeremony();

            return Status.Running;
        }

        private Ceremony            m_ceremony;
        private bool                m_killActorOnComplete;
        private Actor               m_killer;
    }
}
