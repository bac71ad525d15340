using System;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Base for actions queued on the ActionManager. Order of use: initialize, CanStart, Start,
	/// then CompleteAction or CancelAction; Reset readies a pooled instance for reuse.
	/// </summary>
	public abstract class TurnAction
	{
		/// <summary>
		/// Flags controlling the behavior of the TurnAction
		/// </summary>
		[Flags]
		public enum Flag
		{
			None                        = 0,
			/// <summary>
			/// Reset expects this bit to be set already and logs an error otherwise.
			/// </summary>
			Destroyed                   = 1 << 0,   //!< The action has been reset and should no longer be owned by anybody
			Registered                  = 1 << 1,   //!< The action has been registered with the action manager
			DisableUntrackedWarning     = 1 << 2,   //!< Disable the untracked warning when action manager destroy's it
			ListeningToAnimations       = 1 << 3,   //!< Started listening to the anim controller. Turn action will be completed when the controller stops sending events. Action is also cancelled if controller is killed from the outside.
			LockingAnimations           = 1 << 4,   //!< Will prevent the controller from setting a new anim until the Anim lock is released and will keep it unlocked until this action is complete.
			Started                     = 1 << 5,   //!< The action has started
			PendingCancel               = 1 << 6,   //!< Action is pending to be cancelled
            ConcurrentScripted          = 1 << 7,   //!< If set, the action can run concurrently along any other normal runmode==Blocking,Parallel actions
            InactiveActorOk             = 1 << 8,   //!< If set, the action can run on an actor that is inactive
        }

		/// <summary>
		/// IDs associated to specific turn actions. These are assumed to be globally "unique" (not perfect)
		/// </summary>
		public enum IID
		{
			Invalid                     = 0
		}

		/// <summary>
		/// Optional callback to call for every action. If the action modifies the RunMode we'll callback for every
		/// action in the queue.
		/// </summary>
		public delegate void OnCompleteCallback(TurnAction action, System.Object userData);

		/// <summary>
		/// Defines how the turn action is intended to run. This will be used ny the ActionManager to determine
		/// ordering in the update queue, for example.
		/// </summary>
		public enum Run
		{
			/// <summary>
			/// A parallel action can execute as separate item in the queue update.
			/// </summary>
			/// <remarks>
			/// Not implemented, yet. For now only Blocking is allowed
			/// </remarks>
			Parallel,

			/// <summary>
			/// A blocking action must run to completion before anything after it
			/// in the action queue is updated.
			/// </summary>
			Blocking
		}

		/// <summary>
		/// Status of the turn action
		/// </summary>
		public enum StartStatus
		{
			Never,                      //!< Never able to start or complete, abort. Use Cancel if the action started before the error.
			Now,                        //!< Able to start immediately or resume from wait
			Wait,                       //!< Wait until called again
		}

		/// <summary>
		/// Status of the turn action
		/// </summary>
		public enum Status
		{
			Invalid,                    //!< Invalid, action not executed. Treat as error condition
			Running,                    //!< Still running, keep it active
			Completed,                  //!< Signal complete, destroy
			Cancelled,                  //!< Cancel action and destroy
			Waiting                     //!< Pause action queue, continue next frame
		}

		/// <summary>
		/// Source of the energy.
		/// </summary>
		public enum ActionPointCost
		{
			None,                       //!< No energy is used, this action is always available
			One,                        //!< 1 energy
		}

		/// <summary>
		/// Are we visualising the turn for the action
		/// </summary>
		private Boolean m_turnVisualEnabled;

		// State
		private Flag m_flags;
		private Actor m_actor;
		private Actor m_lastActorPrefab;
		private int  m_actionPointCost;
		private IID m_id;

		// Constructor
		protected TurnAction()
		{
		}

		/// <summary>
		/// Direct access to the flags
		/// </summary>
		public bool TestFlag(TurnAction.Flag flag)
		{
			// True when any of the given bits is set, so a combined mask does not require all of
			// them.
			return  ( (this.m_flags & flag) != 0);
		}
		public void SetFlag( TurnAction.Flag flag, bool value )
		{
			if (value) 
			{
				this.m_flags |= flag;
			}
			else
			{
				// Clearing with a combined mask clears every bit in it.
				this.m_flags &= ~flag;
			}
		}
		public bool IsDestroyed()
		{
			return TestFlag(Flag.Destroyed);
		}

		/// <summary>
		/// Accessors
		/// </summary>
		public Actor Actor
		{
			get { return m_actor; }
		}
		/// <summary>
		/// Until initialize or Reset assigns it, this holds Parallel, the enum's zero value.
		/// </summary>
		public TurnAction.Run RunMode { get; private set; }
		public int PointCost
		{
			get { return this.m_actionPointCost; }
		}
        public virtual Boolean  VisualizeTurn   { get { return false; } }
        public virtual Skill    Skill           { get { return null; } }
        public IID              Id              { get { return m_id; } }

        // Virtuals

        /// <summary>
        /// Call this function to reset the class to its default state (for use with a pool)
        /// </summary>
        public virtual void Reset()
        {
            // Unregistering has to come before the flags are cleared below, since the Registered
            // bit is what tells whether there is anything to unregister.
            if (TestFlag(Flag.Registered) && !ActionManager.Instance.UnregisterAction(this) )
            {
                Debug.LogError("Error unregistering action on reset " + this);
            }

            if (!TestFlag(Flag.Destroyed))
            {
                Debug.LogError("Resetting live action " + this);
            }

            // Clears Destroyed as well, so a reset action reads as live again.
            m_flags = Flag.None;
            m_id = IID.Invalid;
            m_actor = null;
            RunMode = Run.Blocking;
            m_actionPointCost = 0;
            m_turnVisualEnabled = false;
        }

		// -------------------------------------------
		// PUBLIC
		// -------------------------------------------

		/// <summary>
		/// Initialize the action doing common setup. Call this before attempting to start the action.
		/// </summary>
		protected Boolean initialize(IID actionId, Actor actor, ActionPointCost actionPointCost, Run runMode)
		{
            if (actionId == IID.Invalid)
			{
                Debug.LogError(String.Format("Invalid action id on init. id={0}, actor={1}, cost={2}, runMode={3}",
                                             actionId, actor, actionPointCost, runMode));
				return false;
			}

            // Assigned before registering so the id is already in place for the manager and for
            // error logs.
            m_id = actionId;

            if ( !ActionManager.Instance.RegisterAction(this) )
			{
				return false;
			}
			// Set right after registration and before the actor check, so a failure below still
			// leaves an action that Reset will unregister.
			SetFlag(Flag.Registered, true);

			m_actor = actor;
			if (m_actor == null)
			{
				Debug.LogError("Trying to initialize turn action without an actor! " + this );
				return false;
			}
			// Cache our parent prefab
			m_lastActorPrefab = actor.ParentPrefab;

			RunMode = runMode;

			// After this switch PointCost is only ever 0 or 1.
			switch(actionPointCost)
			{
			case ActionPointCost.One:
				m_actionPointCost = 1;
				break;
			case ActionPointCost.None:
				m_actionPointCost = 0;
				break;
			default:
				Debug.LogError("Unknown action point cost: " + actionPointCost);
				// Take at least 1 when set to a bad energy constant
				m_actionPointCost = 1;
				break;
			}

			return true;
		}

		/// <summary>
		/// Changes the run mode of the action.
		/// </summary>
		public void ChangeRunMode(Run runMode)
		{
			RunMode = runMode;
		}

		/// <summary>
		/// Return this action to a pool on the action manager. This should not do anything if your
		/// turn action doesn't require it.
		/// </summary>
		/// <remarks>
		/// This is called after the initial delay and before the destruction delay.
		/// </remarks>
		public virtual void ReturnToPool(ActionManager actionManager)
		{
		}

        /// <summary>
        /// Can the action begin execution this frame?
        /// </summary>
        public virtual StartStatus CanStart()
        {
            // The base never waits; overrides return Wait to retry later or Never to abort.
            return StartStatus.Now;
        }

		/// <summary>
		/// Start the turn action. Validate preconditions for steps and return a status.
		/// PointCost will be paid to the actor after the activity has started, but before
		/// update gets called.
		/// </summary>
		public virtual Status Start(ActionManager actionManager)
		{
			// A second Start returns Cancelled without repeating the side effects below. Relies on
			// a successful initialize, since Actor is used without a null check.
			if (TestFlag(Flag.Started))
			{
				Debug.LogErrorFormat("Double starting action {0}", this);
				return Status.Cancelled;
			}
			SetFlag(Flag.Started, true);

			// Pre-game actions don't enable pendulum
			if (VisualizeTurn)
			{
				// Remembers whether the manager actually enabled the visual, so
				// cancelOrCompleteCommon only turns off one that was turned on.
				m_turnVisualEnabled = ActionManager.Instance.EnableTurnVisual(this.Actor, true);
			}

			// Inform the triggers we started the turn action
			if (this.Actor.Trigger != null)
			{
				this.Actor.Trigger.OnTriggerActionStarted(this);
			}

			return Status.Running;
		}

		/// <summary>
		/// Returns a definitive string identifying the action
		/// </summary>
		public override string ToString()
		{
			// GetExtension keeps the type name from its last dot, e.g. "AssemblyCSharp.TurnAction"
			// gives ".TurnAction". Flags print in hex, so Registered | Started shows as 0x22.
			return String.Format("{0}, ta.id={1}, ta.flags=0x{2:X}, ta.actor={3}, ta.lastActorPrefab={4}",
				System.IO.Path.GetExtension( this.GetType().ToString() ), m_id, m_flags, m_actor, m_lastActorPrefab);
		}

		/// <summary>
		/// Pay the action point cost to the actor. Should only be called once.
		/// </summary>
		public int PayActionPoints()
		{
			if( m_actor != null )
			{
				// The actor loses exactly one point per call whenever the cost is non-zero, and
				// the cost is returned; without an actor nothing is paid and 0 is returned.
				int actionPointCost = Math.Abs(m_actionPointCost);
				if (actionPointCost > 0)
				{
					m_actor.ActionPointsDecrement();
				}
				return actionPointCost;
			}
			return 0;
		}

        /// <summary>
        /// Common code for Cancel and Complete
        /// </summary>
        protected virtual void cancelOrCompleteCommon(Boolean warnIfUntracked)
        {
            ActionManager actionManager = ActionManager.Instance;

            // The visual is turned off before DestroyAction, while the action still holds its
            // actor.
            if (m_turnVisualEnabled)
            {
                actionManager.EnableTurnVisual(this.Actor, false);
                m_turnVisualEnabled = false;
            }

            actionManager.DestroyAction(this, warnIfUntracked);
        }

		/// <summary>
		/// Call when the action is cancelled by the ActionManager for whatever reason (say our
		/// actor is destroyed). Do any clean up here. E.g. actor is cast on a level that never loads.
		/// </summary>
        /// <remarks>DO NOT CALL directly.</remarks>
        public virtual void CancelAction(Boolean warnIfUntracked = true)
		{
            // Cancel and complete share the same cleanup; overrides of either have to call the
            // base to reach DestroyAction.
            cancelOrCompleteCommon(warnIfUntracked);
		}

        /// <summary>
        /// Complete the turn action. This nees to be defined, as we historically had
        /// the old actions in charge of destroying itself. Now it's out of their hands.
        /// (DO NOT FORGET TO CALL IT).
        /// </summary>
        public virtual void CompleteAction(Boolean warnIfUntracked = true)
        {
            cancelOrCompleteCommon(warnIfUntracked);
        }

        #region Overrides

        /// <summary>
        /// Can this turn action be interrupted by player commands?
        /// </summary>
        public virtual Boolean InterruptsPlayerCommands()
        {
            return false;
        }

        /// <summary>
        /// When we begin a step of a mind ability, does the actor observe a pendulum?
        /// </summary>
        public virtual Boolean DelaysOnSteppedTurn()
        {
            return false;
        }

        /// <summary>
        /// This action was added to a scripted action queue.
        /// </summary>
        public virtual void OnAddedToScriptedActionQueue()
        {
        }

        #endregion
    }// TurnAction
}// namespace AssemblyCSharp
