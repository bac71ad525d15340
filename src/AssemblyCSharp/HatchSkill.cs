using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Hatches the user through its HatchAI, with feedback, and the egg dies of it.
	/// </summary>
	public class HatchSkill : Skill
	{
		public HatchSkill(HatchSkillPrototype prototype, Actor owner)
			: base(prototype, owner)
		{
		}

		public override TurnAction.Status DoSkill(TurnAction action, CombatTarget target, Interact.Method method)
		{
			HatchAI hatchAI = User.AI as HatchAI;
			if (hatchAI == null)
			{
				Debug.LogErrorFormat("{0} has no hatch AI to hatch with {1}", User, this);
				return TurnAction.Status.Cancelled;
			}
			hatchAI.Hatch(true, true);
			return TurnAction.Status.Completed;
		}
	}
}
