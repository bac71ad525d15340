namespace AssemblyCSharp
{
	/// <summary>
	/// Takes the user to a place next to its owner, looked for again when the skill is done, as
	/// others may have moved since it was aimed. With no such place, it is cancelled.
	/// </summary>
	public class TeleportToOwnerSkill : Skill
	{
		public TeleportToOwnerSkill(TeleportToOwnerSkillPrototype prototype, Actor owner)
			: base(prototype, owner)
		{
		}

		public override TurnAction.Status DoSkill(TurnAction action, CombatTarget target, Interact.Method method)
		{
			MapCoord coord = User.FindFollowerCoordAroundOwner();
			if (coord == MapCoord.Invalid)
			{
				return TurnAction.Status.Cancelled;
			}
			User.TeleportTo(coord);
			return TurnAction.Status.Completed;
		}
	}
}
