using System.Collections.Generic;

namespace AssemblyCSharp
{
	/// <summary>
	/// The actions an actor has been told to take, in the order given. On each of the actor's
	/// turns the oldest one is taken; the actions are initialized (registered) when pushed and
	/// destroyed when cleared.
	/// </summary>
	public class CommandStack
	{
		public enum CommandType
		{
			/// <summary>
			/// Every command, whatever it does.
			/// </summary>
			None,
		}

		private Actor m_actor;
		private List<TurnAction> m_commands = new List<TurnAction>();

		public CommandStack(Actor actor)
		{
			m_actor = actor;
		}

		public int Count { get { return m_commands.Count; } }

		public void Push(TurnAction action)
		{
			if (action == null || action.Actor != m_actor)
			{
				UnityEngine.Debug.LogError("Command " + action + " is not an action of " + m_actor);
				return;
			}
			m_commands.Add(action);
		}

		/// <summary>
		/// The next command to run this turn, taken off the stack; null when there is none.
		/// </summary>
		public TurnAction GenerateAction()
		{
			while (m_commands.Count > 0)
			{
				TurnAction action = m_commands[0];
				m_commands.RemoveAt(0);
				if (!action.IsDestroyed())
				{
					return action;
				}
			}
			return null;
		}

		/// <summary>
		/// Drops the waiting commands of the type. keepExecute asks to spare a command that is
		/// already executing; those have left the stack, so every command here goes.
		/// </summary>
		public void Clear(bool keepExecute, CommandType type = CommandType.None)
		{
			ActionManager actionManager = ActionManager.Instance;
			foreach (TurnAction action in m_commands)
			{
				actionManager.DestroyAction(action, false);
			}
			m_commands.Clear();
		}
	}
}
