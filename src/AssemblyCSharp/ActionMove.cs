namespace AssemblyCSharp
{
	/// <summary>
	/// Steps the actor one cell in Direction. Whether the step can be made is asked again just
	/// before the action starts (CanStart), since the actions before it may have moved others into
	/// the way; a step that can't be made is never started. The player's steps are counted, and the
	/// world camera follows them.
	/// </summary>
	public class ActionMove : TurnAction
	{
		/// <summary>
		/// How long the world camera takes to follow the player's step.
		/// </summary>
		private const float kCameraFollowSeconds = 0.2f;

		public Map.Direction Direction { get; private set; }

		public override void ReturnToPool(ActionManager actionManager)
		{
			actionManager.ActionMovePool.Free(this);
		}

		public override void Reset()
		{
			base.Reset();
			Direction = Map.Direction.None;
		}

		public bool Initialize(IID actionId, Actor actor, Map.Direction direction, Run runMode, ActionPointCost cost)
		{
			Direction = direction;
			return initialize(actionId, actor, cost, runMode);
		}

		/// <summary>
		/// True when the actor stands on a map and can step that way: its movement is not
		/// restricted, Locomotor allows the step and the cell stepped to takes the actor.
		/// </summary>
		public static bool CanMove(Actor actor, Map.Direction direction)
		{
			Map map = actor.Map;
			if (map == null || !actor.IsInWorld() || actor.Properties.GetInt(Property.MovementRestricted) > 0 || !Locomotor.CanMoveDirection(actor, map, actor.Coord, direction, Cell.CanMoveToFlags.None))
			{
				return false;
			}
			return map.GetCell(actor.Coord + Map.DirectionToCoord(direction)).CanMoveTo(actor, Cell.CanMoveToFlags.None);
		}

		/// <summary>
		/// A step that can't be made now is never started.
		/// </summary>
		public override StartStatus CanStart()
		{
			return CanMove(Actor, Direction) ? base.CanStart() : StartStatus.Never;
		}

		public override Status Start(ActionManager actionManager)
		{
			base.Start(actionManager);
			MapCoord coord = Actor.Coord + Map.DirectionToCoord(Direction);
			Actor.OrientTo(coord);
			Actor.ChangeLocation(coord, Actor.ChangeLocationFlag.None);
			if (Actor == Player.GetPlayer(Player.Index.One))
			{
				GameStats.Instance.StepsTaken++;
				CameraManager cameras = CameraManager.Instance;
				cameras.MoveCamera(cameras.MainCamera, Actor.Trans.position, true, kCameraFollowSeconds, cameras.DefaultEaseMove);
			}
			return Status.Completed;
		}
	}
}
