/*
 * Shows a dialog built from a prototype as a turn action that costs no action points. Start opens
 * the dialog for player one, naming the actor as the NPC unless the actor is that player. In
 * blocking mode the action stays Running until the dismiss callback completes it; in non-blocking
 * mode it completes at once and the callback does nothing.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class ActionDialog : TurnAction
    {
        public ActionDialog()
        {
            // The dismiss delegate is created once here, so each Start on a pooled instance passes
            // the same delegate instead of allocating a new one.
            m_onDialogDismissed = onDialogDismissed;
        }

        public override void ReturnToPool( ActionManager actionManager )
        {
            actionManager.ActionDialogPool.Free( this );
        }

        public override void Reset()
        {
            m_dialogPrototype = null;
            base.Reset();
        }

        /// <summary>
        /// runMode defaults to Blocking, and that makes the action wait for the dialog to be
        /// dismissed.
        /// </summary>
        public bool Initialize( IID actionId, Actor actor, DialogPrototype dialogPrototype, Run runMode = Run.Blocking )
        {
            if ( null == dialogPrototype )
            {
                Debug.LogError( "No dialog prototype given for ActionDialog" );
            }

            m_dialogPrototype = dialogPrototype;

            return initialize( actionId, actor, ActionPointCost.None, runMode );
        }

        private bool isBlocking()
        {
            return Run.Blocking == RunMode;
        }

        public override Status Start( ActionManager actionManager )
        {
            base.Start( actionManager );

            // An actor that is neither in the world nor in an area cancels the action before any
            // dialog is opened.
            if ( !Actor.IsInWorldOrArea() )
            {
                return Status.Cancelled;
            }

            Dialog.Settings dialogSettings = new Dialog.Settings( m_dialogPrototype );
            dialogSettings.Player = Player.GetPlayer( Player.Index.One );
            // When the player is the actor, NpcA stays unset, so the dialog has no NPC speaker.
            if ( Actor != dialogSettings.Player )
            {
                dialogSettings.NpcA = Actor;
            }
            dialogSettings.DismissCallback = m_onDialogDismissed;
            dialogSettings.Start();

            if ( isBlocking() )
            {
                return Status.Running;
            }
            else
            {
                return Status.Completed;
            }
        }

        /// <summary>
        /// A non-blocking action has already returned Completed from Start, so dismissing its
        /// dialog must not complete it again.
        /// </summary>
        private void onDialogDismissed( object userParam )
        {
            if ( isBlocking() )
            {
                CompleteAction( true );
            }
        }

        private DialogPrototype m_dialogPrototype;

        private DialogManager.DismissDialogCallback m_onDialogDismissed;
    }
}
