using System.Collections.Generic;
using UnityEngine;
namespace AssemblyCSharp
{
	public class SingularitySkill : RopeSkill
	{
		private const int c_maxTargets = 16;
		private struct GravityEntry
		{
			public Rope Rope;
			public bool RopeReachedTarget;
			public CombatTarget Target;
			public Tween.IID GravityTweenId;
		}
		private struct TargetEntry
		{
			public CombatTarget Target;
			public MapCoord OriginalCoord;
		}
		private struct WarpedCell
		{
			public Cell Cell;
			public Tween.IID TweenId;
		}
		public SingularitySkillPrototype SingularityPrototype
		{
			get;
			private set;
		}
		private static float s_singularityTransitionTimeInSeconds = 0.6f;
		private static Tween.Ease s_singularityTransitionInEase = Tween.Ease.BackOut;
		private static Tween.Ease s_singularityTransitionOutEase = Tween.Ease.BackIn;
		private static float s_gravityPullTimeInSeconds = 0.6f;
		private static Tween.Ease s_gravityPullEase = Tween.Ease.ExpoIn;
		private static float s_gravityPushTimeInSeconds = 0.4f;
		private static Tween.Ease s_gravityPushEase = Tween.Ease.ExpoOut;
		private static Vector3 s_singulartiyEntranceOffset = new Vector3(0.4f, 0.6f, 0f);
		private static Vector3 s_singulartiyExitOffset = new Vector3(-0.4f, 0.6f, 0f);
		private static Tween.Ease s_cellWarpEase = Tween.Ease.BackOut;
		private Portal m_portal;
		private Singularity m_singularity;
		private CombatTarget m_eventHorizon;
		private TurnAction.IID m_actionId;
		private int m_openedCount;
		private int m_closedCount;
		private Portal.Callback m_onPortalOpened;
		private Portal.Callback m_onPortalClosed;
		private Tween.TweenCallback m_onSingularityShown;
		private Tween.TweenCallback m_onSingularityHidden;
		private Tween.TweenCallback m_onGravityPullComplete;
		private Tween.TweenCallback m_onGravityPushComplete;
		private EventScheduler.EventCallback m_onBeginGravityPull;
		private EventScheduler.EventCallback m_onDelayedPortalSequence;
		public Tween.TweenCallback m_onWarpCompleted;
		private bool m_isRestoringWarpedFloor;
		private bool m_singularityHidden;
		private Actor m_dynamicRevealer;
		private List<SingularitySkill.TargetEntry> m_targets;
		private List<SingularitySkill.GravityEntry> m_gravityEntries;
		private List<SingularitySkill.WarpedCell> m_warpedCells;
		public SingularitySkill(SingularitySkillPrototype prototype, Actor owner) : base(prototype, owner)
		{
			this.SingularityPrototype = prototype;
			this.m_onPortalOpened = this.onPortalOpened;
			this.m_onPortalClosed = this.onPortalClosed;
			this.m_onSingularityShown = this.onSingularityShown;
			this.m_onSingularityHidden = this.onSingularityHidden;
			this.m_onGravityPullComplete = this.onGravityPullComplete;
			this.m_onGravityPushComplete = this.onGravityPushComplete;
			this.m_onBeginGravityPull = this.onBeginGravityPull;
			this.m_onDelayedPortalSequence = this.onDelayedPortalSequence;
			this.m_onWarpCompleted = this.onWarpCompleted;
			this.m_targets = new List<SingularitySkill.TargetEntry>(c_maxTargets);
			this.m_gravityEntries = new List<SingularitySkill.GravityEntry>(c_maxTargets);
			this.m_warpedCells = new List<SingularitySkill.WarpedCell>(64);
		}
		public override TurnAction.Status DoSkill(TurnAction action, CombatTarget target, Interact.Method interactMethod)
		{
			base.DoSkill(action, target, interactMethod);
			this.m_eventHorizon = target;
			this.m_actionId = action.Id;
			// Per-cast state is reset because the same skill instance is reused between casts.
			this.m_isRestoringWarpedFloor = false;
			this.m_singularityHidden = false;
			this.m_openedCount = 0;
			this.m_closedCount = 0;
			if (!this.startPortalSequence(false))
			{
				return TurnAction.Status.Completed;
			}
			// The revealer is created only once the portal has started, so a failed start leaves
			// nothing to destroy. It reveals the gravity radius around the target, and
			// completeSingularitySkill destroys it.
			ActorSpec spec = new ActorSpec(this.SingularityPrototype.DynamicRevealerPrefab);
			spec.RevealRadiusInTilesOverride = this.getGravityRadius();
			this.m_dynamicRevealer = target.TargetMap.CreateActorAtCoord(spec, target.TargetCoord, MapBase.CreateActorFlags.ObstructionTrigger);
			return TurnAction.Status.Running;
		}
		private void onError(string message)
		{
			Debug.LogError(message);
			this.completeSingularitySkill();
		}
		private void completeSingularitySkill()
		{
			if (this.m_dynamicRevealer != null)
			{
				this.m_dynamicRevealer.Destroy();
				this.m_dynamicRevealer = null;
			}
			for (int i = 0; i < this.m_targets.Count; i++)
			{
				SingularitySkill.TargetEntry targetEntry = this.m_targets[i];
				Actor targetActor = targetEntry.Target.TargetActor;
				if (targetActor != null)
				{
					targetActor.SetStatus(Actor.Status.DisableRevealing, false);
					// Reveal is refreshed only for actors whose objects are active in the scene.
					if (targetActor.gameObject.activeInHierarchy)
					{
						targetActor.RefreshReveal();
					}
				}
			}
			this.m_targets.Clear();
			this.User.RefreshReveal();
			// Entries normally are already cleared by enterSingularity. Any left here still have
			// live ropes to close.
			if (this.m_gravityEntries.Count > 0)
			{
				Debug.LogError("Attempting to correct for left over ropes during singularity complete");
				for (int i = 0; i < this.m_gravityEntries.Count; i++)
				{
					Rope rope = this.m_gravityEntries[i].Rope;
					if (rope != null)
					{
						rope.Complete();
					}
				}
			}
			this.m_gravityEntries.Clear();
			if (this.m_actionId == TurnAction.IID.Invalid)
			{
				Debug.LogError("No turn action id to complete " + this);
				return;
			}
			TurnAction action = ActionManager.Instance.GetAction(this.m_actionId);
			if (action == null)
			{
				Debug.LogError(string.Format("Cannot find action from id to complete skill{0}, id={1}", this, this.m_actionId));
			}
			else
			{
				action.CompleteAction(true);
				action = null;
			}
			// The id is cleared, so a second completion logs an error and returns without touching
			// the action.
			this.m_actionId = TurnAction.IID.Invalid;
		}
		private bool startPortalSequence(bool completActionOnFailure)
		{
			if (this.m_portal != null)
			{
				Debug.LogErrorFormat("Expected no portal for skill {0}, destroying", this);
				if (this.m_portal.Actor != null)
				{
					this.m_portal.Actor.Destroy();
				}
				else
				{
					Debug.LogErrorFormat("Portal {0} has no actor to destroy for skill {1}", this.m_portal, this);
				}
				this.m_portal = null;
			}
			Map targetMap = this.m_eventHorizon.TargetMap;
			if (targetMap == null)
			{
				Debug.LogErrorFormat("No map for singular portal event horizon {0}", this.m_eventHorizon);
			}
			else
			{
				this.m_portal = targetMap.CreateActorAtCoord<Portal>(new ActorSpec(this.SingularityPrototype.PortalPrefab), this.m_eventHorizon.TargetCoord, MapBase.CreateActorFlags.None);
				if (this.m_portal == null)
				{
					Debug.LogErrorFormat("Unable to create portal for {0} at {1}", this, this.m_eventHorizon);
				}
				else
				{
					Portal.OpenCloseSettings openCloseSettings = new Portal.OpenCloseSettings();
					openCloseSettings.OpenSustainTime = System.TimeSpan.FromSeconds(SingularitySkill.s_singularityTransitionTimeInSeconds);
					openCloseSettings.OnOpened = this.m_onPortalOpened;
					openCloseSettings.OnClosed = this.m_onPortalClosed;
					openCloseSettings.OpenSoundLoopEnabled = true;
					this.m_portal.OpenClose(openCloseSettings);
					return true;
				}
			}
			// DoSkill passes false and returns Completed itself. Later callers pass true because
			// by then the action is already Running.
			if (completActionOnFailure)
			{
				this.completeSingularitySkill();
			}
			// Each successful call opens the portal and closes it after OpenSustainTime, so a cast
			// calls this twice. The open and close counters tell the first cycle (show
			// singularity, grab targets) from the second (hide singularity, finish the skill).
			return false;
		}
		private void onPortalOpened(Portal portal, object userParam)
		{
			this.m_openedCount++;
			// The first open shows the singularity and warps the floor. Any later open shrinks it
			// away and restores the floor.
			if (this.m_openedCount == 1)
			{
				if (this.m_singularity != null)
				{
					this.onError(string.Format("Expected null singularity for {0}", this));
					return;
				}
				this.m_singularity = Map.Instance.CreateActorAtCoord<Singularity>(new ActorSpec(this.SingularityPrototype.SingularityPrefab), this.m_eventHorizon.TargetCoord, MapBase.CreateActorFlags.None);
				if (this.m_singularity == null)
				{
					this.onError(string.Format("Error creating singularity actor for {0}", this));
					return;
				}
				// The singularity is centered on the portal's visual bounds rather than the cell
				// origin.
				Bounds worldBounds = this.m_portal.Actor.WorldBounds();
				this.m_singularity.Trans.SetWorldXY(worldBounds.center);
				// Vacuum particles stay off until the scale-in tween completes.
				this.m_singularity.VacuumParticles.gameObject.SetActive(false);
				this.m_singularity.Trans.localScale = Vector3.zero;
				ScaleTween.ScaleSettings scaleSettings = new ScaleTween.ScaleSettings();
				scaleSettings.Transform = this.m_singularity.Trans;
				scaleSettings.TargetScale = Vector3.one;
				scaleSettings.TweenSettings.DurationInSeconds = SingularitySkill.s_singularityTransitionTimeInSeconds;
				scaleSettings.TweenSettings.Ease = SingularitySkill.s_singularityTransitionInEase;
				scaleSettings.TweenSettings.OnComplete = this.m_onSingularityShown;
				TweenManager.Instance.StartScaleTween(scaleSettings);
				Vector3 localPosition = this.m_singularity.Trans.localPosition;
				// The singularity starts offset and slides back to its spawn position while
				// scaling up from zero.
				this.m_singularity.Trans.localPosition = localPosition + SingularitySkill.s_singulartiyEntranceOffset;
				PositionTween.PositionSettings positionSettings = new PositionTween.PositionSettings();
				positionSettings.Transform = this.m_singularity.Trans;
				positionSettings.Space = PositionTween.Space.Local;
				positionSettings.Destination = localPosition;
				positionSettings.TweenSettings.DurationInSeconds = SingularitySkill.s_singularityTransitionTimeInSeconds;
				positionSettings.TweenSettings.Ease = SingularitySkill.s_singularityTransitionInEase;
				TweenManager.Instance.StartPositionTween(positionSettings);
				this.warpFloors(this.m_singularity, true, SingularitySkill.s_singularityTransitionTimeInSeconds);
				this.m_singularity.AudioStart();
				return;
			}
			this.warpFloors(this.m_singularity, false, SingularitySkill.s_singularityTransitionTimeInSeconds);
			this.m_singularity.AudioStop();
			this.m_singularity.VacuumParticles.gameObject.SetActive(false);
			ScaleTween.ScaleSettings hideScaleSettings = new ScaleTween.ScaleSettings();
			hideScaleSettings.Transform = this.m_singularity.Trans;
			hideScaleSettings.TargetScale = Vector3.zero;
			hideScaleSettings.TweenSettings.DurationInSeconds = SingularitySkill.s_singularityTransitionTimeInSeconds;
			hideScaleSettings.TweenSettings.Ease = SingularitySkill.s_singularityTransitionOutEase;
			hideScaleSettings.TweenSettings.OnComplete = this.m_onSingularityHidden;
			TweenManager.Instance.StartScaleTween(hideScaleSettings);
			// The singularity drifts by the exit offset while it shrinks to zero. It is destroyed
			// only after the floor has been restored too.
			Vector3 destination = this.m_singularity.Trans.localPosition + SingularitySkill.s_singulartiyExitOffset;
			PositionTween.PositionSettings hidePositionSettings = new PositionTween.PositionSettings();
			hidePositionSettings.Transform = this.m_singularity.Trans;
			hidePositionSettings.Space = PositionTween.Space.Local;
			hidePositionSettings.Destination = destination;
			hidePositionSettings.TweenSettings.DurationInSeconds = SingularitySkill.s_singularityTransitionTimeInSeconds;
			hidePositionSettings.TweenSettings.Ease = SingularitySkill.s_singularityTransitionOutEase;
			TweenManager.Instance.StartPositionTween(hidePositionSettings);
		}
		private void warpFloors(Singularity singularity, bool warp, float timeInSeconds)
		{
			Map map = singularity.Map;
			Tween.Ease ease = SingularitySkill.s_cellWarpEase;
			if (warp)
			{
				this.m_warpedCells.Clear();
				int gravityRadius = this.getGravityRadius();
				foreach (IVector2 position in Circle.FillEnumerate(singularity.Coord.X, singularity.Coord.Y, gravityRadius))
				{
					MapCoord coord = new MapCoord(position.X, position.Y);
					Cell cell = map.GetCell(coord);
					if (cell != null)
					{
						// Running reveal tweens are finished first, so the reveal state read below
						// is final.
						cell.CompleteRevealTweens();
						// Only revealed cells are warped and recorded. The restore pass touches
						// exactly this list.
						if (cell.CurrentRevealState == Cell.RevealState.Revealed)
						{
							float distance = cell.TileRealDistanceTo(singularity.Cell);
							// t runs from 1 at the center down to 0.1. The floor keeps the edge
							// cells slightly warped. For example, with radius 4 and distance 2, t
							// = 0.5.
							float t = Mathf.Max(1f - distance / gravityRadius, 0.1f);
							// Cells closer to the center sink further. The drop is sin(t/2)/(t+1)
							// times GravityWarpMagnitude: about 0.240 at the center (t=1), about
							// 0.165 at t=0.5, and about 0.045 at the 0.1 floor. The cell's
							// RandomVerticalOffset is also taken off, and the restore pass tweens
							// back to RevealPosition.
							Vector3 warpedPosition = cell.RevealPosition + new Vector3(0f, -cell.RandomVerticalOffset, 0f) + new Vector3(0f, -(Mathf.Sin(t / 2f) / (t + 1f)) * this.SingularityPrototype.GravityWarpMagnitude, 0f);
							PositionTween.PositionSettings positionSettings = new PositionTween.PositionSettings();
							positionSettings.Transform = cell.Trans;
							positionSettings.Destination = warpedPosition;
							positionSettings.Space = PositionTween.Space.Global;
							positionSettings.TweenSettings.DurationInSeconds = timeInSeconds;
							positionSettings.TweenSettings.Ease = ease;
							positionSettings.TweenSettings.OnComplete = this.m_onWarpCompleted;
							Tween.IID tweenId = TweenManager.Instance.StartPositionTween(positionSettings);
							SingularitySkill.WarpedCell warpedCell = new SingularitySkill.WarpedCell
							{
								Cell = cell,
								TweenId = tweenId
							};
							this.m_warpedCells.Add(warpedCell);
						}
					}
				}
				return;
			}
			this.m_isRestoringWarpedFloor = true;
			for (int i = 0; i < this.m_warpedCells.Count; i++)
			{
				SingularitySkill.WarpedCell warpedCell = this.m_warpedCells[i];
				PositionTween.PositionSettings restoreSettings = new PositionTween.PositionSettings();
				restoreSettings.Transform = warpedCell.Cell.Trans;
				restoreSettings.Destination = warpedCell.Cell.RevealPosition;
				restoreSettings.Space = PositionTween.Space.Global;
				restoreSettings.TweenSettings.DurationInSeconds = timeInSeconds;
				restoreSettings.TweenSettings.Ease = ease;
				restoreSettings.TweenSettings.OnComplete = this.m_onWarpCompleted;
				// Fresh tween ids replace the warp ids, so isAllWarpCompleted waits for the
				// restore tweens.
				warpedCell.TweenId = TweenManager.Instance.StartPositionTween(restoreSettings);
				this.m_warpedCells[i] = warpedCell;
			}
		}
		private void onSingularityShown(Tween tween, object param)
		{
			this.m_singularity.VacuumParticles.gameObject.SetActive(true);
		}
		private List<SingularitySkill.TargetEntry> getTargets()
		{
			this.m_targets.Clear();
			Picker<Cell> picker = PickerManager.Instance.NewPicker<Cell>(Game.Instance.Random, null, true);
			int gravityRadius = this.getGravityRadius();
			int occupiedCellCount = 0;
			Map targetMap = this.m_eventHorizon.TargetMap;
			foreach (IVector2 position in Circle.FillEnumerate(this.m_eventHorizon.TargetCoord.X, this.m_eventHorizon.TargetCoord.Y, gravityRadius))
			{
				MapCoord coord = new MapCoord(position.X, position.Y);
				Cell cell = targetMap.GetCell(coord);
				if (cell != null && cell.CellKind == Cell.Kind.Floor)
				{
					if (cell.CurrentRevealState == Cell.RevealState.Revealed)
					{
						// Cells hidden from the center by line of sight give neither actor nor
						// floor targets.
						if (!targetMap.ClearLineOfSightTo(this.m_eventHorizon.TargetCoord, cell.Coord, true))
						{
							continue;
						}
						bool cellHasTarget = false;
						foreach (Actor actor in cell.EnumerateActors(EnumDirection.Forward, null))
						{
							if (actor.IsForcedMovementAllowed())
							{
								CombatTarget target = new CombatTarget(actor);
								Skill.TargetQuery targetQ = new Skill.TargetQuery(target);
								// Items always count as targets. Other actors are checked with
								// CanTarget only if they have a Combat, and line of sight and
								// costs are ignored because sight to the center was already
								// checked for the cell.
								if (actor is Item)
								{
									targetQ.Result = new Skill.CanTargetResult(target, this, Skill.CanTargetResult.Flag.Success);
								}
								if (!targetQ.Result.IsSuccess())
								{
									Combat combat = actor.Combat;
									if (combat != null)
									{
										targetQ.SetFlag(Skill.CanTargetFlags.IgnoreLineOfSight | Skill.CanTargetFlags.IgnoreMaterialCost | Skill.CanTargetFlags.IgnoreActionPointCost, true);
										this.CanTarget(ref targetQ);
									}
								}
								if (targetQ.Result.IsSuccess())
								{
									SingularitySkill.TargetEntry targetEntry = new SingularitySkill.TargetEntry
									{
										Target = targetQ.Result.Target,
										OriginalCoord = actor.Coord
									};
									// A hallucination is killed here. Its entry becomes a plain
									// floor target on its cell with no original coord, so it still
									// draws a rope.
									if (actor.IsHallucination())
									{
										actor.Kill(null, Combat.ChangeHealthFlags.None);
										targetEntry.Target = new CombatTarget(targetMap, cell.Coord);
										targetEntry.OriginalCoord = MapCoord.Invalid;
									}
									this.m_targets.Add(targetEntry);
									// occupiedCellCount counts cells, not actors, so a cell with several targets
									// uses up only one of the 5 slots.
									if (!cellHasTarget)
									{
										occupiedCellCount++;
									}
									cellHasTarget = true;
								}
							}
						}
						// Empty floor on the center or next to it is never picked. A cell that
						// already yielded a target is never picked either.
						if (!cellHasTarget && cell.Coord != this.m_eventHorizon.TargetCoord && cell.TileDistanceTo(this.m_eventHorizon.TargetCoord) > 1)
						{
							picker.Add(cell, 1);
						}
					}
				}
			}
			// The count of 5 is measured in target cells, not actors. Cells that yielded a target
			// are counted once, and random empty floor cells fill the rest. For example, 2
			// occupied cells give 3 random picks. With 5 or more, the loop never runs. An
			// exhausted picker gives fewer.
			int targetCellCount = 5;
			int randomCellCount = targetCellCount - occupiedCellCount;
			while (randomCellCount-- > 0)
			{
				Cell randomCell;
				if (picker.Choose(out randomCell, true))
				{
					CombatTarget floorTarget = new CombatTarget(targetMap, randomCell.Coord);
					SingularitySkill.TargetEntry floorEntry = new SingularitySkill.TargetEntry
					{
						Target = floorTarget,
						OriginalCoord = MapCoord.Invalid
					};
					this.m_targets.Add(floorEntry);
				}
			}
			picker.Free();
			picker = null;
			return this.m_targets;
		}
		private bool createRopes(Singularity singularity, List<SingularitySkill.TargetEntry> targets)
		{
			if (singularity == null || targets == null)
			{
				this.onError("Invalid params to create ropes for " + this);
				return false;
			}
			Map map = Map.Instance;
			Cell horizonCell = map.GetCell(this.m_eventHorizon.TargetCoord);
			float gravityRadius = this.getGravityRadius();
			for (int i = 0; i < targets.Count; i++)
			{
				CombatTarget target = targets[i].Target;
				// Targets on the event horizon itself get no gravity entry and no rope, but they
				// stay in m_targets, so they are still moved, damaged and thrown out.
				if (target.TargetCoord != this.m_eventHorizon.TargetCoord)
				{
					bool coordHasRope = false;
					// Only the first target on a coord gets a rope. Later targets on the same
					// coord get an entry with a null rope, which allRopesReachedTargets ignores
					// and the pull moves by their actor.
					for (int j = 0; j < i; j++)
					{
						CombatTarget earlierTarget = targets[j].Target;
						if (earlierTarget.TargetCoord == target.TargetCoord)
						{
							coordHasRope = true;
							break;
						}
					}
					Rope rope = null;
					if (!coordHasRope)
					{
						Cell targetCell = map.GetCell(target.TargetCoord);
						float distance = targetCell.TileRealDistanceTo(horizonCell);
						// Farther ropes travel slower: the multiplier runs from 2 at distance 0 to
						// 0.5 at the full radius. For example, with radius 4 and distance 2, it is
						// 1 / (0.75 + 0.5) = 0.8.
						float speedMultiplier = 1f / (distance / gravityRadius * 1.5f + 0.5f);
						Rope.CreateSettings createSettings = new Rope.CreateSettings();
						createSettings.Source = singularity;
						createSettings.SourceAnchorPosition = Rope.AnchorPosition.ActorMissilePoint;
						createSettings.CombatTarget = target;
						createSettings.SpeedMultiplier = speedMultiplier;
						createSettings.MultiRopes = true;
						createSettings.DisableReveal = true;
						rope = this.createRope(createSettings);
					}
					SingularitySkill.GravityEntry gravityEntry = new SingularitySkill.GravityEntry
					{
						Rope = rope,
						Target = target,
						RopeReachedTarget = false
					};
					this.m_gravityEntries.Add(gravityEntry);
				}
			}
			// With no entries, no rope will ever report reaching its target, so the pull starts at
			// once. With targets present, it goes straight to enterSingularity.
			if (this.m_gravityEntries.Count == 0)
			{
				this.beginGravityPull();
			}
			return true;
		}
		private int findGravityEntryIndexByRope(Rope rope)
		{
			if (this.m_gravityEntries != null && rope != null)
			{
				for (int i = 0; i < this.m_gravityEntries.Count; i++)
				{
					if (this.m_gravityEntries[i].Rope == rope)
					{
						return i;
					}
				}
			}
			return -1;
		}
		private int findGravityEntryIndexByTween(Tween.IID tweenId)
		{
			if (this.m_gravityEntries != null)
			{
				for (int i = 0; i < this.m_gravityEntries.Count; i++)
				{
					if (this.m_gravityEntries[i].GravityTweenId == tweenId)
					{
						return i;
					}
				}
			}
			return -1;
		}
		private bool allRopesReachedTargets()
		{
			if (this.m_gravityEntries != null)
			{
				for (int i = 0; i < this.m_gravityEntries.Count; i++)
				{
					if (this.m_gravityEntries[i].Rope != null && !this.m_gravityEntries[i].RopeReachedTarget)
					{
						return false;
					}
				}
			}
			return true;
		}
		protected override void onReachedTarget(Rope rope, object userParam)
		{
			int entryIndex = this.findGravityEntryIndexByRope(rope);
			if (entryIndex >= 0)
			{
				SingularitySkill.GravityEntry gravityEntry = this.m_gravityEntries[entryIndex];
				gravityEntry.RopeReachedTarget = true;
				this.m_gravityEntries[entryIndex] = gravityEntry;
				base.CreateEffect(Skill.Effect.OnHit, rope.AnchorEnd);
				// The pull is scheduled once, when the last rope-bearing entry reports in, after
				// the singularity's lifetime.
				if (this.allRopesReachedTargets())
				{
					System.TimeSpan deltaTime = System.TimeSpan.FromSeconds(this.SingularityPrototype.LifetimeInSeconds);
					EventScheduler.Instance.AddEvent(deltaTime, null, this.m_onBeginGravityPull, null, false);
				}
			}
		}
		private void onBeginGravityPull(object param)
		{
			this.beginGravityPull();
		}
		private void beginGravityPull()
		{
			if (this.m_targets.Count == 0)
			{
				Debug.LogError("Expected targets for gravity pull");
				this.startPortalSequence(true);
				return;
			}
			if (this.m_gravityEntries.Count == 0)
			{
				this.enterSingularity();
				return;
			}
			Vector3 missilePointWorld = this.m_singularity.GetMissilePointWorld();
			for (int i = 0; i < this.m_gravityEntries.Count; i++)
			{
				SingularitySkill.GravityEntry gravityEntry = this.m_gravityEntries[i];
				Actor targetActor = gravityEntry.Target.TargetActor;
				Rope rope = gravityEntry.Rope;
				// The destination puts the target's center of gravity on the singularity's missile
				// point. Floor targets have no actor, so the rope's end anchor is pulled with no
				// offset.
				Vector3 centerOfGravity = (targetActor == null) ? Vector3.zero : targetActor.CenterOfGravityLocal();
				Transform transform = (targetActor != null) ? targetActor.Trans : null;
				if (transform == null)
				{
					if (rope != null)
					{
						transform = rope.AnchorEnd.Trans;
					}
					else
					{
						Debug.LogErrorFormat("No rope AND targetActor found for gravity pull index");
					}
				}
				if (transform != null)
				{
					Vector3 destination = missilePointWorld - centerOfGravity;
					PositionTween.PositionSettings positionSettings = new PositionTween.PositionSettings();
					positionSettings.Transform = transform;
					positionSettings.Space = PositionTween.Space.Global;
					positionSettings.Destination = destination;
					positionSettings.TweenSettings.DurationInSeconds = SingularitySkill.s_gravityPullTimeInSeconds;
					positionSettings.TweenSettings.Ease = SingularitySkill.s_gravityPullEase;
					positionSettings.TweenSettings.OnComplete = this.m_onGravityPullComplete;
					gravityEntry.GravityTweenId = TweenManager.Instance.StartPositionTween(positionSettings);
					this.m_gravityEntries[i] = gravityEntry;
					if (targetActor != null)
					{
						// Motion animators stay paused until the push back out completes.
						targetActor.BroadcastMessage("PauseMotionAnimators", true, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
		private bool allGravityPullsComplete()
		{
			for (int i = 0; i < this.m_gravityEntries.Count; i++)
			{
				if (this.m_gravityEntries[i].GravityTweenId != Tween.IID.Invalid)
				{
					return false;
				}
			}
			return true;
		}
		private void damageAllTargets()
		{
			bool didCombat = false;
			for (int i = 0; i < this.m_targets.Count; i++)
			{
				CombatTarget target = this.m_targets[i].Target;
				Actor targetActor = target.TargetActor;
				if (targetActor != null && targetActor.Combat != null)
				{
					didCombat = true;
					Combat.Result result = this.DoCombat(target, 1f, Combat.CombatFlag.None);
					if (Combat.TestResult(result, Combat.Result.Died))
					{
						// Dead targets are removed so later passes skip them. Stepping i back
						// keeps the next entry from being skipped.
						this.m_targets.RemoveAt(i);
						i--;
					}
					else
					{
						this.applyOnHitModifiers(targetActor);
					}
				}
			}
			// The combat effect plays only if at least one target had a Combat to damage.
			if (didCombat)
			{
				this.CreateEffect(Skill.Effect.OnCombat, this.m_singularity);
			}
		}
		private void enterSingularity()
		{
			this.CreateEffect(Skill.Effect.OnCustom01, this.m_singularity);
			for (int i = 0; i < this.m_gravityEntries.Count; i++)
			{
				Rope rope = this.m_gravityEntries[i].Rope;
				if (rope != null)
				{
					rope.Complete();
				}
			}
			this.m_gravityEntries.Clear();
			for (int i = 0; i < this.m_targets.Count; i++)
			{
				SingularitySkill.TargetEntry targetEntry = this.m_targets[i];
				Actor targetActor = targetEntry.Target.TargetActor;
				if (targetActor != null)
				{
					// Targets are gathered onto the singularity's coord with revealing disabled
					// before damage is dealt. Revealing is turned back on in
					// completeSingularitySkill.
					targetActor.SetStatus(Actor.Status.DisableRevealing, true);
					targetActor.ChangeLocation(this.m_singularity.Coord, Actor.ChangeLocationFlag.None);
				}
			}
			this.damageAllTargets();
			// Every survivor is taken off the map before any is placed. This way the cells the
			// targets vacated count as open when FindCellAround looks for resting spots.
			for (int i = 0; i < this.m_targets.Count; i++)
			{
				SingularitySkill.TargetEntry targetEntry = this.m_targets[i];
				Actor targetActor = targetEntry.Target.TargetActor;
				if (targetActor != null)
				{
					targetActor.ChangeLocation(MapCoord.Invalid, Actor.ChangeLocationFlag.None);
				}
			}
			Map map = Map.Instance;
			int gravityRadius = this.getGravityRadius();
			Vector3 missilePointWorld = this.m_singularity.GetMissilePointWorld();
			Map.FindCellFlag flags = Map.FindCellFlag.IsOpen | Map.FindCellFlag.IgnoreCenter;
			for (int i = 0; i < this.m_targets.Count; i++)
			{
				SingularitySkill.TargetEntry targetEntry = this.m_targets[i];
				Actor targetActor = targetEntry.Target.TargetActor;
				if (targetActor != null && !targetActor.IsInWorld())
				{
					Cell cell = null;
					if (targetActor is Item)
					{
						// Items land within one tile of the center with no bias. Everything else
						// takes the closest open cell within the gravity radius.
						cell = map.FindCellAround(this.m_eventHorizon.TargetCoord, 1, flags, Map.FindCellBias.None);
					}
					else
					{
						cell = map.FindCellAround(this.m_eventHorizon.TargetCoord, gravityRadius, flags, Map.FindCellBias.Closest);
					}
					if (cell == null)
					{
						Debug.LogError(string.Format("Unable to find resting position for {0} after gravity pull", targetActor));
						// With no open cell, the actor goes back to where it stood when targeted.
						targetActor.ChangeLocation(targetEntry.OriginalCoord, Actor.ChangeLocationFlag.None);
					}
					else
					{
						targetActor.ChangeLocation(cell.Coord, Actor.ChangeLocationFlag.None);
					}
				}
			}
			for (int i = 0; i < this.m_targets.Count; i++)
			{
				SingularitySkill.TargetEntry targetEntry = this.m_targets[i];
				Actor targetActor = targetEntry.Target.TargetActor;
				if (targetActor != null && targetActor.IsInWorld() && targetActor.gameObject.activeInHierarchy)
				{
					// This is the landing position just set by ChangeLocation. The actor is
					// snapped to the singularity's missile point and tweened back out to it.
					Vector3 localPosition = targetActor.Trans.localPosition;
					targetActor.Trans.position = missilePointWorld - targetActor.CenterOfGravityLocal();
					PositionTween.PositionSettings positionSettings = new PositionTween.PositionSettings();
					positionSettings.Transform = targetActor.Trans;
					positionSettings.Destination = localPosition;
					positionSettings.Space = PositionTween.Space.Local;
					positionSettings.TweenSettings.DurationInSeconds = SingularitySkill.s_gravityPushTimeInSeconds;
					positionSettings.TweenSettings.Ease = SingularitySkill.s_gravityPushEase;
					positionSettings.TweenSettings.OnComplete = this.m_onGravityPushComplete;
					// The actor is handed to the push callback so it can resume the motion
					// animators paused during the pull.
					positionSettings.TweenSettings.OnCompleteParam = targetActor;
					TweenManager.Instance.StartPositionTween(positionSettings);
				}
			}
			// The second portal cycle waits for the push tweens to finish.
			System.TimeSpan deltaTime = System.TimeSpan.FromSeconds(SingularitySkill.s_gravityPushTimeInSeconds);
			EventScheduler.Instance.AddEvent(deltaTime, null, this.m_onDelayedPortalSequence, null, false);
		}
		private void onDelayedPortalSequence(object param)
		{
			this.startPortalSequence(true);
		}
		private void onGravityPullComplete(Tween tween, object param)
		{
			int entryIndex = this.findGravityEntryIndexByTween(tween.Id);
			if (entryIndex == -1)
			{
				this.onError("Unable to find rope by tween id after gravity pull");
				return;
			}
			SingularitySkill.GravityEntry gravityEntry = this.m_gravityEntries[entryIndex];
			// Pull tweens are marked done by resetting their id. The last one to finish triggers
			// enterSingularity exactly once.
			gravityEntry.GravityTweenId = Tween.IID.Invalid;
			this.m_gravityEntries[entryIndex] = gravityEntry;
			if (this.allGravityPullsComplete())
			{
				this.enterSingularity();
			}
		}
		private void onGravityPushComplete(Tween tween, object param)
		{
			Actor actor = (Actor)param;
			actor.BroadcastMessage("PauseMotionAnimators", false, SendMessageOptions.DontRequireReceiver);
		}
		private bool isAllWarpCompleted()
		{
			for (int i = 0; i < this.m_warpedCells.Count; i++)
			{
				if (this.m_warpedCells[i].TweenId != Tween.IID.Invalid)
				{
					return false;
				}
			}
			return true;
		}
		private void onSingularityHiddenAndWarpCompleted()
		{
			this.m_singularity.Destroy();
			this.m_singularity = null;
			this.m_warpedCells.Clear();
		}
		private void onWarpCompleted(Tween tween, object param)
		{
			for (int i = 0; i < this.m_warpedCells.Count; i++)
			{
				SingularitySkill.WarpedCell warpedCell = this.m_warpedCells[i];
				if (warpedCell.TweenId == tween.Id)
				{
					warpedCell.TweenId = Tween.IID.Invalid;
					this.m_warpedCells[i] = warpedCell;
				}
			}
			// Teardown needs both the singularity fully hidden and every restore tween finished.
			// Either callback may come last, so both check. The flag ignores completions from the
			// first warp.
			if (this.m_isRestoringWarpedFloor && this.m_singularityHidden && this.isAllWarpCompleted())
			{
				this.onSingularityHiddenAndWarpCompleted();
			}
		}
		private void onSingularityHidden(Tween tween, object param)
		{
			this.m_singularityHidden = true;
			// With no warped cells, isAllWarpCompleted is already true, so teardown happens here.
			if (this.m_isRestoringWarpedFloor && this.isAllWarpCompleted())
			{
				this.onSingularityHiddenAndWarpCompleted();
			}
		}
		private void onPortalClosed(Portal portal, object userParam)
		{
			this.m_closedCount++;
			// The portal is destroyed before any new sequence starts. Otherwise
			// startPortalSequence would find a leftover portal and log an error.
			this.m_portal.Actor.Destroy();
			this.m_portal = null;
			if (this.m_closedCount == 1)
			{
				List<SingularitySkill.TargetEntry> targets = this.getTargets();
				// Nothing to grab, so the second portal cycle runs at once. Its open hides the
				// singularity and its close completes the skill.
				if (targets.Count == 0)
				{
					this.startPortalSequence(true);
					return;
				}
				if (!this.createRopes(this.m_singularity, targets))
				{
					return;
				}
			}
			else if (this.m_closedCount == 2)
			{
				this.completeSingularitySkill();
			}
		}
		private int getGravityRadius()
		{
			int rank = base.Owner.GetRank();
			float rankRatio = ProgressionManager.RankRatioToMax(rank, ProgressionManager.RankMaxContext.Effect);
			int gravityRadiusMin = this.SingularityPrototype.GravityRadiusMin;
			int gravityRadiusMax = this.SingularityPrototype.GravityRadiusMax;
			int range = gravityRadiusMax - gravityRadiusMin;
			int offset = (int)(range * rankRatio);
			// Worked example: with min 2, max 6 and rank ratio 0.5, the radius is 2 + (int)(4 ×
			// 0.5) = 4. The cast truncates, so a ratio of 0.9 gives 5. The clamp covers ratios
			// outside 0 to 1.
			return Mathf.Clamp(gravityRadiusMin + offset, gravityRadiusMin, gravityRadiusMax);
		}
		public override string DetailedDescription(Color color)
		{
			TooltipManager tooltipManager = TooltipManager.Instance;
			Color colorDamageValue = tooltipManager.ColorDamageValue;
			Color colorCountValue = tooltipManager.ColorCountValue;
			float damageTotal = 0f;
			// The payload is only read for its total and then freed.
			DamagePayload damagePayload = base.InstanceDamagePayload(1f, Skill.PayloadPropertySource.SkillOwner, false);
			if (damagePayload != null)
			{
				damageTotal = damagePayload.GetDamageTotal();
				damagePayload.Free();
			}
			else
			{
				Debug.LogError("Unable to instance damage payload or has no damage for skill" + this);
			}
			int gravityRadius = this.getGravityRadius();
			string text = this.Prototype.DisplayDescription.Translate(LocalizedText.TranslateFlag.None);
			text = StringConstruction.Replace(StringConstruction.Token.Damage, damageTotal.ToFloatDisplayString(NumberExtensions.DisplayOption.None), text, colorDamageValue, color);
			// The Count token in the description shows the gravity radius in tiles.
			return StringConstruction.Replace(StringConstruction.Token.Count, gravityRadius.ToIntDisplayString(NumberExtensions.DisplayOption.None), text, colorCountValue, color);
		}
	}
}
