/*
 * Runs one use of a skill that opens a portal at a target cell, grows a singularity from it, ropes
 * nearby movable actors and random floor cells, pulls them into the singularity, damages them, and
 * pushes survivors out to open cells nearby. A second portal cycle then hides the singularity and
 * ends the turn action. Control passes only through callbacks: each portal cycle fires
 * onPortalOpened and then onPortalClosed, and m_openedCount and m_closedCount tell the first cycle
 * (show, target, rope) from the second (hide, finish). Rope arrivals, pull and push tweens and
 * scheduled events chain the middle steps, sharing state through m_targets, m_gravityEntries and
 * m_warpedCells.
 */
using System.Collections.Generic;
using UnityEngine;
namespace AssemblyCSharp
{
	public class SingularitySkill : RopeSkill
	{
		/// <summary>
		/// Used only as the starting capacity of the target and gravity lists; more entries than
		/// this just grow the lists.
		/// </summary>
		private const int c_maxTargets = 16;
		/// <summary>
		/// One entry per target that is not on the event horizon cell. Rope is null when an earlier
		/// target shares the same coord. GravityTweenId is set to Invalid once its pull tween
		/// finishes.
		/// </summary>
		private struct GravityEntry
		{
			public Rope Rope;
			public bool RopeReachedTarget;
			public CombatTarget Target;
			public Tween.IID GravityTweenId;
		}
		/// <summary>
		/// OriginalCoord is the actor's coord when targeted, or Invalid for plain floor targets;
		/// enterSingularity falls back to it when no open cell is found.
		/// </summary>
		private struct TargetEntry
		{
			public CombatTarget Target;
			public MapCoord OriginalCoord;
		}
		/// <summary>
		/// TweenId is the running warp or restore tween, and becomes Invalid when that tween
		/// completes.
		/// </summary>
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
		/// <summary>
		/// The 0.6 s value drives the portal's open sustain time, the singularity scale and move
		/// tweens and the floor warp tweens, so all of them stay in step.
		/// </summary>
		private static float s_singularityTransitionTimeInSeconds = 0.6f;
		private static Tween.Ease s_singularityTransitionInEase = Tween.Ease.BackOut;
		private static Tween.Ease s_singularityTransitionOutEase = Tween.Ease.BackIn;
		private static float s_gravityPullTimeInSeconds = 0.6f;
		private static Tween.Ease s_gravityPullEase = Tween.Ease.ExpoIn;
		private static float s_gravityPushTimeInSeconds = 0.4f;
		private static Tween.Ease s_gravityPushEase = Tween.Ease.ExpoOut;
		/// <summary>
		/// The entrance offset is where the singularity starts before sliding back to its spawn
		/// position; the exit offset is where it slides to while shrinking.
		/// </summary>
		private static Vector3 s_singulartiyEntranceOffset = new Vector3(0.4f, 0.6f, 0f);
		private static Vector3 s_singulartiyExitOffset = new Vector3(-0.4f, 0.6f, 0f);
		private static Tween.Ease s_cellWarpEase = Tween.Ease.BackOut;
		private Portal m_portal;
		private Singularity m_singularity;
		private CombatTarget m_eventHorizon;
		private TurnAction.IID m_actionId;
		/// <summary>
		/// The two counters tell the first portal cycle from the second; DoSkill resets both to
		/// zero.
		/// </summary>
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
		/// <summary>
		/// Passed as OnComplete to every floor warp and restore tween, so one handler tracks them
		/// all by tween id.
		/// </summary>
		public Tween.TweenCallback m_onWarpCompleted;
		/// <summary>
		/// Both flags must be true before the singularity is destroyed, because the hide tween and
		/// the floor restore tweens can finish in either order.
		/// </summary>
		private bool m_isRestoringWarpedFloor;
		private bool m_singularityHidden;
		/// <summary>
		/// Actor that reveals the map over the gravity radius around the target for the length of
		/// the skill; completeSingularitySkill destroys it.
		/// </summary>
		private Actor m_dynamicRevealer;
		private List<TargetEntry> m_targets;
		private List<GravityEntry> m_gravityEntries;
		private List<WarpedCell> m_warpedCells;
		/// <summary>
		/// Each callback is turned into a delegate once here so the same instance is handed to
		/// every portal, tween and scheduled event.
		/// </summary>
		public SingularitySkill(SingularitySkillPrototype prototype, Actor owner) : base(prototype, owner)
		{
			SingularityPrototype = prototype;
			m_onPortalOpened = onPortalOpened;
			m_onPortalClosed = onPortalClosed;
			m_onSingularityShown = onSingularityShown;
			m_onSingularityHidden = onSingularityHidden;
			m_onGravityPullComplete = onGravityPullComplete;
			m_onGravityPushComplete = onGravityPushComplete;
			m_onBeginGravityPull = onBeginGravityPull;
			m_onDelayedPortalSequence = onDelayedPortalSequence;
			m_onWarpCompleted = onWarpCompleted;
			m_targets = new List<TargetEntry>(c_maxTargets);
			m_gravityEntries = new List<GravityEntry>(c_maxTargets);
			m_warpedCells = new List<WarpedCell>(64);
		}
		public override TurnAction.Status DoSkill(TurnAction action, CombatTarget target, Interact.Method interactMethod)
		{
			// Per-use state is reset here because the same skill object is reused for later casts.
			base.DoSkill(action, target, interactMethod);
			m_eventHorizon = target;
			m_actionId = action.Id;
			m_isRestoringWarpedFloor = false;
			m_singularityHidden = false;
			m_openedCount = 0;
			m_closedCount = 0;
			// Passing false keeps a failure from calling completeSingularitySkill; returning
			// Completed ends the action directly instead.
			if (!startPortalSequence(false))
			{
				return TurnAction.Status.Completed;
			}
			ActorSpec spec = new ActorSpec(SingularityPrototype.DynamicRevealerPrefab);
			spec.RevealRadiusInTilesOverride = getGravityRadius();
			m_dynamicRevealer = target.TargetMap.CreateActorAtCoord(spec, target.TargetCoord, MapBase.CreateActorFlags.ObstructionTrigger);
			return TurnAction.Status.Running;
		}
		private void onError(string message)
		{
			Debug.LogError(message);
			completeSingularitySkill();
		}
		/// <summary>
		/// Shared exit for the error paths and the second portal close. It re-enables revealing on
		/// the surviving targets, completes any leftover ropes and completes the turn action. It
		/// then sets m_actionId to Invalid, so a repeat call only logs an error.
		/// </summary>
		private void completeSingularitySkill()
		{
			if (m_dynamicRevealer != null)
			{
				m_dynamicRevealer.Destroy();
				m_dynamicRevealer = null;
			}
			for (int i = 0; i < m_targets.Count; i++)
			{
				TargetEntry targetEntry = m_targets[i];
				Actor targetActor = targetEntry.Target.TargetActor;
				if (targetActor != null)
				{
					// enterSingularity disabled revealing on these actors, so it must be turned
					// back on here, or they would stay unrevealing.
					targetActor.SetStatus(Actor.Status.DisableRevealing, false);
					if (targetActor.gameObject.activeInHierarchy)
					{
						targetActor.RefreshReveal();
					}
				}
			}
			m_targets.Clear();
			User.RefreshReveal();
			if (m_gravityEntries.Count > 0)
			{
				Debug.LogError("Attempting to correct for left over ropes during singularity complete");
				for (int i = 0; i < m_gravityEntries.Count; i++)
				{
					Rope rope = m_gravityEntries[i].Rope;
					if (rope != null)
					{
						rope.Complete();
					}
				}
			}
			m_gravityEntries.Clear();
			// Invalid here means the action was already completed by an earlier call.
			if (m_actionId == TurnAction.IID.Invalid)
			{
				Debug.LogError("No turn action id to complete " + this);
				return;
			}
			TurnAction action = ActionManager.Instance.GetAction(m_actionId);
			if (action == null)
			{
				Debug.LogError(string.Format("Cannot find action from id to complete skill{0}, id={1}", this, m_actionId));
			}
			else
			{
				action.CompleteAction(true);
				action = null;
			}
			m_actionId = TurnAction.IID.Invalid;
		}
		/// <summary>
		/// Creates a fresh portal at the event horizon and starts one open/close cycle whose
		/// callbacks drive the skill. It returns true once the portal is running. On failure it
		/// returns false and, when asked, finishes the skill.
		/// </summary>
		private bool startPortalSequence(bool completActionOnFailure)
		{
			// onPortalClosed clears m_portal after each cycle, so a portal here is a leftover from
			// an earlier cycle.
			if (m_portal != null)
			{
				Debug.LogErrorFormat("Expected no portal for skill {0}, destroying", this);
				if (m_portal.Actor != null)
				{
					m_portal.Actor.Destroy();
				}
				else
				{
					Debug.LogErrorFormat("Portal {0} has no actor to destroy for skill {1}", m_portal, this);
				}
				m_portal = null;
			}
			Map targetMap = m_eventHorizon.TargetMap;
			if (targetMap == null)
			{
				Debug.LogErrorFormat("No map for singular portal event horizon {0}", m_eventHorizon);
			}
			else
			{
				m_portal = targetMap.CreateActorAtCoord<Portal>(new ActorSpec(SingularityPrototype.PortalPrefab), m_eventHorizon.TargetCoord, MapBase.CreateActorFlags.None);
				if (m_portal == null)
				{
					Debug.LogErrorFormat("Unable to create portal for {0} at {1}", this, m_eventHorizon);
				}
				else
				{
					Portal.OpenCloseSettings openCloseSettings = new Portal.OpenCloseSettings();
					// The portal stays open for as long as the singularity takes to appear or
					// vanish.
					openCloseSettings.OpenSustainTime = System.TimeSpan.FromSeconds(s_singularityTransitionTimeInSeconds);
					openCloseSettings.OnOpened = m_onPortalOpened;
					openCloseSettings.OnClosed = m_onPortalClosed;
					openCloseSettings.OpenSoundLoopEnabled = true;
					m_portal.OpenClose(openCloseSettings);
					return true;
				}
			}
			if (completActionOnFailure)
			{
				completeSingularitySkill();
			}
			return false;
		}
		/// <summary>
		/// The first call spawns the singularity and warps the floor. A later call, from the
		/// closing portal sequence, restores the floor and shrinks the singularity away; its hide
		/// tween ends in onSingularityHidden.
		/// </summary>
		private void onPortalOpened(Portal portal, object userParam)
		{
			m_openedCount++;
			if (m_openedCount == 1)
			{
				if (m_singularity != null)
				{
					onError(string.Format("Expected null singularity for {0}", this));
					return;
				}
				m_singularity = Map.Instance.CreateActorAtCoord<Singularity>(new ActorSpec(SingularityPrototype.SingularityPrefab), m_eventHorizon.TargetCoord, MapBase.CreateActorFlags.None);
				if (m_singularity == null)
				{
					onError(string.Format("Error creating singularity actor for {0}", this));
					return;
				}
				// The singularity is centred on the portal's world bounds, not on the cell origin.
				Bounds worldBounds = m_portal.Actor.WorldBounds();
				m_singularity.Trans.SetWorldXY(worldBounds.center);
				m_singularity.VacuumParticles.gameObject.SetActive(false);
				// The scale starts at zero and the position is shifted by the entrance offset, so
				// both tweens grow and slide it back into place together.
				m_singularity.Trans.localScale = Vector3.zero;
				ScaleTween.ScaleSettings scaleSettings = new ScaleTween.ScaleSettings();
				scaleSettings.Transform = m_singularity.Trans;
				scaleSettings.TargetScale = Vector3.one;
				scaleSettings.TweenSettings.DurationInSeconds = s_singularityTransitionTimeInSeconds;
				scaleSettings.TweenSettings.Ease = s_singularityTransitionInEase;
				scaleSettings.TweenSettings.OnComplete = m_onSingularityShown;
				TweenManager.Instance.StartScaleTween(scaleSettings);
				Vector3 localPosition = m_singularity.Trans.localPosition;
				m_singularity.Trans.localPosition = localPosition + s_singulartiyEntranceOffset;
				PositionTween.PositionSettings positionSettings = new PositionTween.PositionSettings();
				positionSettings.Transform = m_singularity.Trans;
				positionSettings.Space = PositionTween.Space.Local;
				positionSettings.Destination = localPosition;
				positionSettings.TweenSettings.DurationInSeconds = s_singularityTransitionTimeInSeconds;
				positionSettings.TweenSettings.Ease = s_singularityTransitionInEase;
				TweenManager.Instance.StartPositionTween(positionSettings);
				warpFloors(m_singularity, true, s_singularityTransitionTimeInSeconds);
				m_singularity.AudioStart();
				return;
			}
			// Restore runs before the hide tween; onWarpCompleted and onSingularityHidden then
			// wait for each other before destroying the singularity.
			warpFloors(m_singularity, false, s_singularityTransitionTimeInSeconds);
			m_singularity.AudioStop();
			m_singularity.VacuumParticles.gameObject.SetActive(false);
			ScaleTween.ScaleSettings hideScaleSettings = new ScaleTween.ScaleSettings();
			hideScaleSettings.Transform = m_singularity.Trans;
			hideScaleSettings.TargetScale = Vector3.zero;
			hideScaleSettings.TweenSettings.DurationInSeconds = s_singularityTransitionTimeInSeconds;
			hideScaleSettings.TweenSettings.Ease = s_singularityTransitionOutEase;
			hideScaleSettings.TweenSettings.OnComplete = m_onSingularityHidden;
			TweenManager.Instance.StartScaleTween(hideScaleSettings);
			Vector3 destination = m_singularity.Trans.localPosition + s_singulartiyExitOffset;
			PositionTween.PositionSettings hidePositionSettings = new PositionTween.PositionSettings();
			hidePositionSettings.Transform = m_singularity.Trans;
			hidePositionSettings.Space = PositionTween.Space.Local;
			hidePositionSettings.Destination = destination;
			hidePositionSettings.TweenSettings.DurationInSeconds = s_singularityTransitionTimeInSeconds;
			hidePositionSettings.TweenSettings.Ease = s_singularityTransitionOutEase;
			TweenManager.Instance.StartPositionTween(hidePositionSettings);
		}
		/// <summary>
		/// With warp true, it sinks every revealed cell within the gravity radius and records each
		/// cell and its tween. With warp false, it tweens the recorded cells back to their reveal
		/// position and marks the floor as restoring.
		/// </summary>
		private void warpFloors(Singularity singularity, bool warp, float timeInSeconds)
		{
			Map map = singularity.Map;
			Tween.Ease ease = s_cellWarpEase;
			if (warp)
			{
				m_warpedCells.Clear();
				int gravityRadius = getGravityRadius();
				foreach (IVector2 position in Circle.FillEnumerate(singularity.Coord.X, singularity.Coord.Y, gravityRadius))
				{
					MapCoord coord = new MapCoord(position.X, position.Y);
					Cell cell = map.GetCell(coord);
					if (cell != null)
					{
						// Finishing reveal tweens first settles the cell's reveal state and
						// RevealPosition before they are read.
						cell.CompleteRevealTweens();
						if (cell.CurrentRevealState == Cell.RevealState.Revealed)
						{
							float distance = cell.TileRealDistanceTo(singularity.Cell);
							// t runs from 1 at the singularity down to a floor of 0.1 at the edge,
							// so every warped cell sinks at least a little.
							float t = Mathf.Max(1f - distance / gravityRadius, 0.1f);
							// The sink is sin(t/2)/(t+1) times the warp magnitude. At t = 1 that
							// is about 0.24 of the magnitude; at t = 0.1 it is about 0.045, so
							// nearer cells sink deeper.
							Vector3 warpedPosition = cell.RevealPosition + new Vector3(0f, -cell.RandomVerticalOffset, 0f) + new Vector3(0f, -(Mathf.Sin(t / 2f) / (t + 1f)) * SingularityPrototype.GravityWarpMagnitude, 0f);
							PositionTween.PositionSettings positionSettings = new PositionTween.PositionSettings();
							positionSettings.Transform = cell.Trans;
							positionSettings.Destination = warpedPosition;
							positionSettings.Space = PositionTween.Space.Global;
							positionSettings.TweenSettings.DurationInSeconds = timeInSeconds;
							positionSettings.TweenSettings.Ease = ease;
							positionSettings.TweenSettings.OnComplete = m_onWarpCompleted;
							Tween.IID tweenId = TweenManager.Instance.StartPositionTween(positionSettings);
							WarpedCell warpedCell = new WarpedCell
							{
								Cell = cell,
								TweenId = tweenId
							};
							m_warpedCells.Add(warpedCell);
						}
					}
				}
				return;
			}
			m_isRestoringWarpedFloor = true;
			for (int i = 0; i < m_warpedCells.Count; i++)
			{
				WarpedCell warpedCell = m_warpedCells[i];
				PositionTween.PositionSettings restoreSettings = new PositionTween.PositionSettings();
				restoreSettings.Transform = warpedCell.Cell.Trans;
				restoreSettings.Destination = warpedCell.Cell.RevealPosition;
				restoreSettings.Space = PositionTween.Space.Global;
				restoreSettings.TweenSettings.DurationInSeconds = timeInSeconds;
				restoreSettings.TweenSettings.Ease = ease;
				restoreSettings.TweenSettings.OnComplete = m_onWarpCompleted;
				// The tween id is replaced so onWarpCompleted tracks the restore tween rather than
				// the earlier warp tween.
				warpedCell.TweenId = TweenManager.Instance.StartPositionTween(restoreSettings);
				m_warpedCells[i] = warpedCell;
			}
		}
		private void onSingularityShown(Tween tween, object param)
		{
			m_singularity.VacuumParticles.gameObject.SetActive(true);
		}
		/// <summary>
		/// Collects targets within the gravity radius of the event horizon, on revealed floor cells
		/// with clear line of sight to it. It then tops the list up with random empty floor cells
		/// until 5 cells are used. It refills and returns m_targets itself.
		/// </summary>
		private List<TargetEntry> getTargets()
		{
			m_targets.Clear();
			Picker<Cell> picker = PickerManager.Instance.NewPicker<Cell>(Game.Instance.Random, null, true);
			int gravityRadius = getGravityRadius();
			int occupiedCellCount = 0;
			Map targetMap = m_eventHorizon.TargetMap;
			foreach (IVector2 position in Circle.FillEnumerate(m_eventHorizon.TargetCoord.X, m_eventHorizon.TargetCoord.Y, gravityRadius))
			{
				MapCoord coord = new MapCoord(position.X, position.Y);
				Cell cell = targetMap.GetCell(coord);
				if (cell != null && cell.CellKind == Cell.Kind.Floor)
				{
					if (cell.CurrentRevealState == Cell.RevealState.Revealed)
					{
						if (!targetMap.ClearLineOfSightTo(m_eventHorizon.TargetCoord, cell.Coord, true))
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
								// Items that allow forced movement are always accepted. Other
								// actors must have Combat and pass CanTarget, which here skips the
								// line-of-sight and cost checks.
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
										CanTarget(ref targetQ);
									}
								}
								if (targetQ.Result.IsSuccess())
								{
									TargetEntry targetEntry = new TargetEntry
									{
										Target = targetQ.Result.Target,
										OriginalCoord = actor.Coord
									};
									// A hallucination is killed and replaced by a floor target on
									// its cell, so the pull animates only the rope end and nothing
									// is moved or damaged.
									if (actor.IsHallucination())
									{
										actor.Kill(null, Combat.ChangeHealthFlags.None);
										targetEntry.Target = new CombatTarget(targetMap, cell.Coord);
										targetEntry.OriginalCoord = MapCoord.Invalid;
									}
									m_targets.Add(targetEntry);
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
						// Only cells with no target, other than the horizon cell and its
						// neighbours, can become random floor targets.
						if (!cellHasTarget && cell.Coord != m_eventHorizon.TargetCoord && cell.TileDistanceTo(m_eventHorizon.TargetCoord) > 1)
						{
							picker.Add(cell, 1);
						}
					}
				}
			}
			int targetCellCount = 5;
			// For example, 2 occupied cells give 3 random floor targets. With 5 or more occupied
			// cells the count is zero or negative and the loop adds none.
			int randomCellCount = targetCellCount - occupiedCellCount;
			while (randomCellCount-- > 0)
			{
				Cell randomCell;
				if (picker.Choose(out randomCell, true))
				{
					CombatTarget floorTarget = new CombatTarget(targetMap, randomCell.Coord);
					TargetEntry floorEntry = new TargetEntry
					{
						Target = floorTarget,
						OriginalCoord = MapCoord.Invalid
					};
					m_targets.Add(floorEntry);
				}
			}
			picker.Free();
			picker = null;
			return m_targets;
		}
		/// <summary>
		/// Adds a gravity entry for each target that is not on the horizon cell, with one rope per
		/// distinct coord. If no entries result, the pull starts at once. It returns false only on
		/// null input, after onError has already finished the skill.
		/// </summary>
		private bool createRopes(Singularity singularity, List<TargetEntry> targets)
		{
			if (singularity == null || targets == null)
			{
				onError("Invalid params to create ropes for " + this);
				return false;
			}
			Map map = Map.Instance;
			Cell horizonCell = map.GetCell(m_eventHorizon.TargetCoord);
			float gravityRadius = getGravityRadius();
			for (int i = 0; i < targets.Count; i++)
			{
				CombatTarget target = targets[i].Target;
				if (target.TargetCoord != m_eventHorizon.TargetCoord)
				{
					bool coordHasRope = false;
					// Targets that share a coord with an earlier one get an entry without a rope,
					// so only one rope is drawn per cell.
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
						// The multiplier is 1/(1.5·d/r + 0.5): 2 at distance 0, 0.8 at half the
						// radius and 0.5 at the radius, so ropes to nearer cells move faster.
						float speedMultiplier = 1f / (distance / gravityRadius * 1.5f + 0.5f);
						Rope.CreateSettings createSettings = new Rope.CreateSettings();
						createSettings.Source = singularity;
						createSettings.SourceAnchorPosition = Rope.AnchorPosition.ActorMissilePoint;
						createSettings.CombatTarget = target;
						createSettings.SpeedMultiplier = speedMultiplier;
						createSettings.MultiRopes = true;
						createSettings.DisableReveal = true;
						rope = createRope(createSettings);
					}
					GravityEntry gravityEntry = new GravityEntry
					{
						Rope = rope,
						Target = target,
						RopeReachedTarget = false
					};
					m_gravityEntries.Add(gravityEntry);
				}
			}
			if (m_gravityEntries.Count == 0)
			{
				beginGravityPull();
			}
			return true;
		}
		private int findGravityEntryIndexByRope(Rope rope)
		{
			if (m_gravityEntries != null && rope != null)
			{
				for (int i = 0; i < m_gravityEntries.Count; i++)
				{
					if (m_gravityEntries[i].Rope == rope)
					{
						return i;
					}
				}
			}
			return -1;
		}
		private int findGravityEntryIndexByTween(Tween.IID tweenId)
		{
			if (m_gravityEntries != null)
			{
				for (int i = 0; i < m_gravityEntries.Count; i++)
				{
					if (m_gravityEntries[i].GravityTweenId == tweenId)
					{
						return i;
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Entries without a rope do not count, so only real ropes gate the pull.
		/// </summary>
		private bool allRopesReachedTargets()
		{
			if (m_gravityEntries != null)
			{
				for (int i = 0; i < m_gravityEntries.Count; i++)
				{
					if (m_gravityEntries[i].Rope != null && !m_gravityEntries[i].RopeReachedTarget)
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Marks the rope's entry as arrived and plays the on-hit effect at its end. When the last
		/// rope arrives, the pull is scheduled after the prototype's lifetime.
		/// </summary>
		protected override void onReachedTarget(Rope rope, object userParam)
		{
			int entryIndex = findGravityEntryIndexByRope(rope);
			if (entryIndex >= 0)
			{
				GravityEntry gravityEntry = m_gravityEntries[entryIndex];
				gravityEntry.RopeReachedTarget = true;
				m_gravityEntries[entryIndex] = gravityEntry;
				CreateEffect(Skill.Effect.OnHit, rope.AnchorEnd);
				if (allRopesReachedTargets())
				{
					System.TimeSpan deltaTime = System.TimeSpan.FromSeconds(SingularityPrototype.LifetimeInSeconds);
					EventScheduler.Instance.AddEvent(deltaTime, null, m_onBeginGravityPull, null, false);
				}
			}
		}
		private void onBeginGravityPull(object param)
		{
			beginGravityPull();
		}
		/// <summary>
		/// Tweens each gravity entry's actor, or its rope end if there is no actor, so that its
		/// centre of gravity lands on the singularity's missile point. Each completion reports to
		/// onGravityPullComplete.
		/// </summary>
		private void beginGravityPull()
		{
			// With no targets, it skips straight to the closing portal cycle; if that cannot
			// start, the skill completes.
			if (m_targets.Count == 0)
			{
				Debug.LogError("Expected targets for gravity pull");
				startPortalSequence(true);
				return;
			}
			// Reached when every target was on the horizon cell; nothing needs pulling, so the
			// targets are handled at once.
			if (m_gravityEntries.Count == 0)
			{
				enterSingularity();
				return;
			}
			Vector3 missilePointWorld = m_singularity.GetMissilePointWorld();
			for (int i = 0; i < m_gravityEntries.Count; i++)
			{
				GravityEntry gravityEntry = m_gravityEntries[i];
				Actor targetActor = gravityEntry.Target.TargetActor;
				Rope rope = gravityEntry.Rope;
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
					positionSettings.TweenSettings.DurationInSeconds = s_gravityPullTimeInSeconds;
					positionSettings.TweenSettings.Ease = s_gravityPullEase;
					positionSettings.TweenSettings.OnComplete = m_onGravityPullComplete;
					gravityEntry.GravityTweenId = TweenManager.Instance.StartPositionTween(positionSettings);
					m_gravityEntries[i] = gravityEntry;
					if (targetActor != null)
					{
						// Motion animators stay paused until onGravityPushComplete resumes them
						// after the push.
						targetActor.BroadcastMessage("PauseMotionAnimators", true, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
		private bool allGravityPullsComplete()
		{
			for (int i = 0; i < m_gravityEntries.Count; i++)
			{
				if (m_gravityEntries[i].GravityTweenId != Tween.IID.Invalid)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Runs combat at multiplier 1 on every target actor that has Combat. It removes those that
		/// died from m_targets and applies on-hit modifiers to the rest. The combat effect plays
		/// once if any combat happened.
		/// </summary>
		private void damageAllTargets()
		{
			bool didCombat = false;
			for (int i = 0; i < m_targets.Count; i++)
			{
				CombatTarget target = m_targets[i].Target;
				Actor targetActor = target.TargetActor;
				if (targetActor != null && targetActor.Combat != null)
				{
					didCombat = true;
					Combat.Result result = DoCombat(target, 1f, Combat.CombatFlag.None);
					if (Combat.TestResult(result, Combat.Result.Died))
					{
						// Stepping i back keeps the next entry from being skipped after the
						// removal.
						m_targets.RemoveAt(i);
						i--;
					}
					else
					{
						applyOnHitModifiers(targetActor);
					}
				}
			}
			if (didCombat)
			{
				CreateEffect(Skill.Effect.OnCombat, m_singularity);
			}
		}
		/// <summary>
		/// Completes the ropes and moves every target into the singularity's cell, then damages
		/// them. It then removes the survivors from the map and places each on an open cell near
		/// the horizon, animating them outward from the missile point. After the push time, it
		/// starts the closing portal cycle.
		/// </summary>
		private void enterSingularity()
		{
			CreateEffect(Skill.Effect.OnCustom01, m_singularity);
			for (int i = 0; i < m_gravityEntries.Count; i++)
			{
				Rope rope = m_gravityEntries[i].Rope;
				if (rope != null)
				{
					rope.Complete();
				}
			}
			m_gravityEntries.Clear();
			for (int i = 0; i < m_targets.Count; i++)
			{
				TargetEntry targetEntry = m_targets[i];
				Actor targetActor = targetEntry.Target.TargetActor;
				if (targetActor != null)
				{
					// Revealing stays disabled until completeSingularitySkill, so actors passing
					// through the singularity do not reveal the map.
					targetActor.SetStatus(Actor.Status.DisableRevealing, true);
					targetActor.ChangeLocation(m_singularity.Coord, Actor.ChangeLocationFlag.None);
				}
			}
			damageAllTargets();
			for (int i = 0; i < m_targets.Count; i++)
			{
				TargetEntry targetEntry = m_targets[i];
				Actor targetActor = targetEntry.Target.TargetActor;
				if (targetActor != null)
				{
					// All survivors leave the map before any is placed, so the IsOpen search below
					// does not see them blocking each other's former cells.
					targetActor.ChangeLocation(MapCoord.Invalid, Actor.ChangeLocationFlag.None);
				}
			}
			Map map = Map.Instance;
			int gravityRadius = getGravityRadius();
			Vector3 missilePointWorld = m_singularity.GetMissilePointWorld();
			Map.FindCellFlag flags = Map.FindCellFlag.IsOpen | Map.FindCellFlag.IgnoreCenter;
			for (int i = 0; i < m_targets.Count; i++)
			{
				TargetEntry targetEntry = m_targets[i];
				Actor targetActor = targetEntry.Target.TargetActor;
				if (targetActor != null && !targetActor.IsInWorld())
				{
					Cell cell = null;
					// Items land within one tile of the horizon at any open cell; other actors
					// take the closest open cell within the gravity radius.
					if (targetActor is Item)
					{
						cell = map.FindCellAround(m_eventHorizon.TargetCoord, 1, flags, Map.FindCellBias.None);
					}
					else
					{
						cell = map.FindCellAround(m_eventHorizon.TargetCoord, gravityRadius, flags, Map.FindCellBias.Closest);
					}
					if (cell == null)
					{
						Debug.LogError(string.Format("Unable to find resting position for {0} after gravity pull", targetActor));
						// Fallback to the coord the actor had when targeted.
						targetActor.ChangeLocation(targetEntry.OriginalCoord, Actor.ChangeLocationFlag.None);
					}
					else
					{
						targetActor.ChangeLocation(cell.Coord, Actor.ChangeLocationFlag.None);
					}
				}
			}
			for (int i = 0; i < m_targets.Count; i++)
			{
				TargetEntry targetEntry = m_targets[i];
				Actor targetActor = targetEntry.Target.TargetActor;
				if (targetActor != null && targetActor.IsInWorld() && targetActor.gameObject.activeInHierarchy)
				{
					Vector3 localPosition = targetActor.Trans.localPosition;
					// Snapping to the missile point and then tweening back to the new local
					// position makes each actor appear to burst out of the singularity.
					targetActor.Trans.position = missilePointWorld - targetActor.CenterOfGravityLocal();
					PositionTween.PositionSettings positionSettings = new PositionTween.PositionSettings();
					positionSettings.Transform = targetActor.Trans;
					positionSettings.Destination = localPosition;
					positionSettings.Space = PositionTween.Space.Local;
					positionSettings.TweenSettings.DurationInSeconds = s_gravityPushTimeInSeconds;
					positionSettings.TweenSettings.Ease = s_gravityPushEase;
					positionSettings.TweenSettings.OnComplete = m_onGravityPushComplete;
					positionSettings.TweenSettings.OnCompleteParam = targetActor;
					TweenManager.Instance.StartPositionTween(positionSettings);
				}
			}
			System.TimeSpan deltaTime = System.TimeSpan.FromSeconds(s_gravityPushTimeInSeconds);
			// The closing cycle starts once the push tweens have had time to finish.
			EventScheduler.Instance.AddEvent(deltaTime, null, m_onDelayedPortalSequence, null, false);
		}
		private void onDelayedPortalSequence(object param)
		{
			startPortalSequence(true);
		}
		/// <summary>
		/// Marks the finished pull tween's entry; when no pull is still running, the targets enter
		/// the singularity.
		/// </summary>
		private void onGravityPullComplete(Tween tween, object param)
		{
			int entryIndex = findGravityEntryIndexByTween(tween.Id);
			if (entryIndex == -1)
			{
				onError("Unable to find rope by tween id after gravity pull");
				return;
			}
			GravityEntry gravityEntry = m_gravityEntries[entryIndex];
			gravityEntry.GravityTweenId = Tween.IID.Invalid;
			m_gravityEntries[entryIndex] = gravityEntry;
			if (allGravityPullsComplete())
			{
				enterSingularity();
			}
		}
		private void onGravityPushComplete(Tween tween, object param)
		{
			Actor actor = (Actor)param;
			actor.BroadcastMessage("PauseMotionAnimators", false, SendMessageOptions.DontRequireReceiver);
		}
		/// <summary>
		/// True once every recorded floor tween has finished, and also when no cells were warped.
		/// </summary>
		private bool isAllWarpCompleted()
		{
			for (int i = 0; i < m_warpedCells.Count; i++)
			{
				if (m_warpedCells[i].TweenId != Tween.IID.Invalid)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Final cleanup for the singularity, run only after both its hide tween and the floor
		/// restore have finished.
		/// </summary>
		private void onSingularityHiddenAndWarpCompleted()
		{
			m_singularity.Destroy();
			m_singularity = null;
			m_warpedCells.Clear();
		}
		/// <summary>
		/// Warp-in tweens also land here; while m_isRestoringWarpedFloor is false they only clear
		/// their ids.
		/// </summary>
		private void onWarpCompleted(Tween tween, object param)
		{
			for (int i = 0; i < m_warpedCells.Count; i++)
			{
				WarpedCell warpedCell = m_warpedCells[i];
				if (warpedCell.TweenId == tween.Id)
				{
					warpedCell.TweenId = Tween.IID.Invalid;
					m_warpedCells[i] = warpedCell;
				}
			}
			if (m_isRestoringWarpedFloor && m_singularityHidden && isAllWarpCompleted())
			{
				onSingularityHiddenAndWarpCompleted();
			}
		}
		private void onSingularityHidden(Tween tween, object param)
		{
			m_singularityHidden = true;
			if (m_isRestoringWarpedFloor && isAllWarpCompleted())
			{
				onSingularityHiddenAndWarpCompleted();
			}
		}
		/// <summary>
		/// Every close destroys the portal. The first close gathers targets and makes ropes, or
		/// starts the closing cycle at once if there are none. The second close finishes the skill.
		/// </summary>
		private void onPortalClosed(Portal portal, object userParam)
		{
			m_closedCount++;
			m_portal.Actor.Destroy();
			m_portal = null;
			if (m_closedCount == 1)
			{
				List<TargetEntry> targets = getTargets();
				if (targets.Count == 0)
				{
					startPortalSequence(true);
					return;
				}
				if (!createRopes(m_singularity, targets))
				{
					return;
				}
			}
			else if (m_closedCount == 2)
			{
				completeSingularitySkill();
			}
		}
		/// <summary>
		/// Scales the radius from min to max by the owner's rank ratio, truncating the offset. For
		/// example, min 2, max 5 and a ratio of 0.5 give 2 + (int)1.5 = 3.
		/// </summary>
		private int getGravityRadius()
		{
			int rank = Owner.GetRank();
			float rankRatio = ProgressionManager.RankRatioToMax(rank, ProgressionManager.RankMaxContext.Effect);
			int gravityRadiusMin = SingularityPrototype.GravityRadiusMin;
			int gravityRadiusMax = SingularityPrototype.GravityRadiusMax;
			int range = gravityRadiusMax - gravityRadiusMin;
			int offset = (int)(range * rankRatio);
			return Mathf.Clamp(gravityRadiusMin + offset, gravityRadiusMin, gravityRadiusMax);
		}
		/// <summary>
		/// Fills the description's damage token with the damage total at multiplier 1 and its count
		/// token with the current gravity radius; the payload is freed after reading.
		/// </summary>
		public override string DetailedDescription(Color color)
		{
			TooltipManager tooltipManager = TooltipManager.Instance;
			Color colorDamageValue = tooltipManager.ColorDamageValue;
			Color colorCountValue = tooltipManager.ColorCountValue;
			float damageTotal = 0f;
			DamagePayload damagePayload = InstanceDamagePayload(1f, Skill.PayloadPropertySource.SkillOwner, false);
			if (damagePayload != null)
			{
				damageTotal = damagePayload.GetDamageTotal();
				damagePayload.Free();
			}
			else
			{
				Debug.LogError("Unable to instance damage payload or has no damage for skill" + this);
			}
			int gravityRadius = getGravityRadius();
			string text = Prototype.DisplayDescription.Translate(LocalizedText.TranslateFlag.None);
			text = StringConstruction.Replace(StringConstruction.Token.Damage, damageTotal.ToFloatDisplayString(NumberExtensions.DisplayOption.None), text, colorDamageValue, color);
			return StringConstruction.Replace(StringConstruction.Token.Count, gravityRadius.ToIntDisplayString(NumberExtensions.DisplayOption.None), text, colorCountValue, color);
		}
	}
}
