/*
 * A pooled turn action that makes an actor use whatever sits in one map cell. Initialize stores
 * the cell coordinate and interact method, Start turns the actor toward that cell and tries the
 * use, and Reset and ReturnToPool recycle the object through the action manager's pool.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class ActionUse : TurnAction
	{
		// Instance members
		MapCoord					m_useCoord;
		Interact.Method				m_method;
		
		//-------------------------------------------------------------------------
		public override void	ReturnToPool(ActionManager actionManager)
		{
			actionManager.ActionUsePool.Free(this);
		}
		
		//-------------------------------------------------------------------------
		public override void	Reset()
		{
			base.Reset();
			
			// Cleared after base.Reset so a pooled instance carries no coordinate or method into
			// its next Initialize.
			m_useCoord = MapCoord.Invalid;
			m_method = Interact.Method.Invalid;
		}
		
		//-------------------------------------------------------------------------
		public bool	Initialize(IID actionId, Actor actor, MapCoord useCoord, Interact.Method method, TurnAction.Run runMode, ActionPointCost cost)
		{
			m_useCoord = useCoord;
			m_method = method;
			return initialize(actionId, actor, cost, runMode);
		}
		
		//-------------------------------------------------------------------------
		public override TurnAction.Status	Start(ActionManager actionManager)
		{
			base.Start(actionManager);

			if (Actor.Map != null)
			{
				Cell cell = Actor.Map.GetCell(m_useCoord);
				if (cell != null)
				{
					Actor.OrientTo(cell.Coord, Actor.OrientToFlag.IgnoreVertical);
					if (cell.TryUse(Actor, Usable.UseAction.Execute, m_method) == Usable.UseError.None)
					{
						// Only a use that returns no error clears the actor's queued commands; a
						// failed use leaves them in place.
						CommandStack commandStack = Actor.CommandStack;
						if (commandStack != null)
							commandStack.Clear(true);
					}
				}
			}

			// Returned even when there is no map, no cell or the use fails, so this action always
			// ends within its Start call.
			return Status.Completed;
		}
	} // end class ActionUse
}
