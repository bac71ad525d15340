/*
 * Fires a volley of missiles for one use of the skill and turns each arrival into combat. DoSkill
 * resets the volley, picks a count with getNumMissiles and calls fireMissile. Each fireMissile
 * call spawns one missile, then fires the next one at once, schedules it through EventScheduler,
 * or leaves later shots to the caller when AutoFireAllMissiles is off. Each missile reports back
 * through OnMissileReachedTarget, which drops it from m_activeMissiles, applies decals and damage,
 * and can complete the action on the final missile. The counters, the active list and the
 * open-cell picker are shared across these calls, and ClearCurrentAction cancels any pending shot
 * and frees the picker. When missiles enter cells on arrival, the capacity of a tracking inventory
 * limits both targeting and the count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
	public class MissileSkill : Skill
	{
		private MissileSkillPrototype m_missileSkillPrototype;
		
		/// <summary>
		/// Missiles of the current volley that have not yet reached their target; emptied at the
		/// start of each DoSkill.
		/// </summary>
		protected List<Missile> m_activeMissiles = new List<Missile>();
		/// <summary>
		/// Volley counters: each successful shot moves one from remaining to fired, so their sum
		/// stays the count DoSkill chose.
		/// </summary>
		protected int m_numRemainingMissilesToFire;
		
		private int m_numMissilesFired;
		/// <summary>
		/// Delegate built once in the constructor and passed to every AddEvent call for a delayed
		/// shot.
		/// </summary>
		private EventScheduler.EventCallback m_fireNextMissile;
		/// <summary>
		/// Handle of a pending delayed shot; cleared when it fires and removed in
		/// ClearCurrentAction if still valid.
		/// </summary>
		private EventScheduler.EventHandle m_fireNextMissileEvent;
		private bool m_trackActiveMissiles;
		/// <summary>
		/// Pool of candidate cells around the target, built on the first open-cell shot of an
		/// action and freed in ClearCurrentAction.
		/// </summary>
		private Picker<Cell> m_openCellsAroundTarget;
		
		public MissileSkill(MissileSkillPrototype prototype, Actor owner)
			: base(prototype, owner)
		{
			m_missileSkillPrototype = prototype;
			m_fireNextMissile = fireNextMissile;
		}

		public MissileSkillPrototype MissileSkillPrototype
		{
			get { return m_missileSkillPrototype; }
		}

		/// <summary>
		/// The missiles of the volley in play, fired and still to fire: the count DoSkill chose.
		/// </summary>
		public int VolleyMissileCount
		{
			get { return m_numMissilesFired + m_numRemainingMissilesToFire; }
		}

		public override bool CanTarget(ref TargetQuery query)
		{
			base.CanTarget(ref query);

			// Targeting fails when the tracking inventory cannot hold even the minimum volley or
			// already holds its per-type limit of this missile.
			if (!isRoomInTrackingInventory())
            {
				query.Result.SetFlag(CanTargetResult.Flag.RestrictedBySkillLogic, true);
			}
			
			return query.Result.IsSuccess();
		}

		public override TurnAction.Status DoSkill(TurnAction action, CombatTarget target, Interact.Method interactMethod)
		{
			m_activeMissiles.Clear();

			base.DoSkill(action, target, interactMethod);
			
			// A count of zero (no room in the tracking inventory) makes fireMissile log an error
			// and return Completed without firing anything.
			m_numRemainingMissilesToFire = getNumMissiles();
			m_numMissilesFired = 0;

			return fireMissile(target);
		}

		protected int getNumMissiles()
		{
			int numMissiles = 0;
			// The bounds are corrected first: a minimum below 1 becomes 1, and a maximum below the
			// minimum becomes the minimum, so a fixed count skips both count methods.
			int min = Mathf.Max(m_missileSkillPrototype.MissileCountMin, 1);
			int max = Mathf.Max(m_missileSkillPrototype.MissileCountMax, min);
			if (min == max)
			{
				numMissiles = min;
			}
			else
			{
				switch (m_missileSkillPrototype.MissileCountMethod)
				{
					// Scales linearly with rank: min 2, max 6 and a rank ratio of 0.5 give range
					// 4, offset 2 and a count of 4; the clamp keeps the result between min and
					// max.
					case MissileSkillPrototype.CountMethod.RankRatioToMax:
						int rank = Owner.GetRank();
						float rankRatio = ProgressionManager.RankRatioToMax(rank, ProgressionManager.RankMaxContext.Effect);
						int range = max - min;
						int offset = (int)(range * rankRatio);
						numMissiles = Mathf.Clamp(min + offset, min, max);
						break;
					case MissileSkillPrototype.CountMethod.Absolute:
					default:
						// Adds min to a draw from User.Random bounded by div + 1; with min 2 and
						// max 5 this is Next(4) + 2.
						int div = max - min;
						numMissiles = User.Random.Next(div + 1) + min;
						break;
				}
			}
			
			// Checked again at fire time, so a full inventory yields zero missiles whatever count
			// was rolled.
			if (!isRoomInTrackingInventory())
            {
				numMissiles = 0;
			}

			return numMissiles;
		}

		protected virtual Actor allocateMissile(MapCoord startCoord)
		{
			return Map.Instance.CreateActorAtCoord(new ActorSpec(m_missileSkillPrototype.MissilePrefab), startCoord, MapBase.CreateActorFlags.None);
		}
		
		protected virtual TurnAction.Status fireMissile(CombatTarget target, bool ignoreClearLOS = false)
		{
			// Getting here with nothing left to fire is logged as an error and ends the action
			// step.
			if (m_numRemainingMissilesToFire <= 0)
			{
				Debug.LogErrorFormat("Skill {0} tried to fire missile, but number left to fire is {1}", this, m_numRemainingMissilesToFire);
				return TurnAction.Status.Completed;
			}
			
			bool canFire = false;

			// In open-cell mode the target is replaced by a random open, visible cell near the
			// original coordinate, and the only check is that the cell is valid. The normal path
			// re-runs CanTarget instead.
			if (m_missileSkillPrototype.FireAtOpenCellsAroundTargetRadius > 0)
			{
				target = findOpenCellTargetAroundCoord(target.TargetMap, target.TargetCoord);
				canFire = target.IsValid();
			}
			else
			{
				canFire = true;
				
				// Re-validate target.
				var query = new TargetQuery(target);
				// The re-check ignores material cost, action point cost and the AI-ignore class;
				// line of sight is ignored only when the caller passes ignoreClearLOS. A set actor
				// that has moved off the target coordinate also stops the volley.
				query.SetFlag(CanTargetFlags.IgnoreIgnoredByAIActorClass | CanTargetFlags.IgnoreMaterialCost | CanTargetFlags.IgnoreActionPointCost, true);
				query.SetFlag(CanTargetFlags.IgnoreLineOfSight, ignoreClearLOS);
				if (!CanTarget(ref query) || (target.IsActorSet && !target.IsActorAtTargetCoord()))
				{
					canFire = false;
				}
			}
			
			if (!canFire)
			{
				// On an early stop, missiles still in flight make the last one final so its
				// arrival finishes the action. If every fired missile has already landed, the
				// action completes here. If none was fired, the Completed status returned below
				// ends it.
				if (m_activeMissiles.Count > 0)
				{
					m_activeMissiles.Last().BecomeFinalMissile();
				}
				else if (m_numMissilesFired != 0)
				{
					completeAction(true);
				}
				
				return TurnAction.Status.Completed;
			}
			
			var startCoord = MapCoord.Invalid;
			switch (m_missileSkillPrototype.MissileSpawnCell)
			{
				case MissileSkillPrototype.SpawnCell.UserCell:
					startCoord = User.Cell.Coord;
					break;
				case MissileSkillPrototype.SpawnCell.TargetCell:
					startCoord = target.TargetCoord;
					break;
			}
			
			// A spawn cell value the switch does not handle leaves startCoord invalid.
			if (startCoord == MapCoord.Invalid)
			{
				Debug.LogErrorFormat("Invalid start coord for missile skill {0}", this);
				return TurnAction.Status.Completed;
			}
			
			var sourceMap = target.TargetMap;			
			var missileActor = allocateMissile(startCoord);
			if (missileActor == null)
			{
				Debug.LogErrorFormat("Unable to create missile. SOURCE={0}, TARGET={1}, MISSILE={2}, SKILL={3}", User, Target, m_missileSkillPrototype.MissilePrefab, this);
				return TurnAction.Status.Completed;
			}
			
			User.OrientTo(target.TargetCoord);
			
			// The counters change only after the missile actor exists, so a failed spawn leaves
			// them untouched.
			m_numRemainingMissilesToFire -= 1;
			m_numMissilesFired += 1;

			var missile = missileActor.GetComponent<Missile>();
			m_activeMissiles.Add(missile);
			m_trackActiveMissiles = true;
			// IsFinalTarget reads the count after the decrement: in a volley of 3, only the third
			// missile is final.
			missile.Fire(new Missile.FireSettings()
			{
				Map = sourceMap,
				SourceSkill = this,
				Target = target,
				OriginPoint = m_missileSkillPrototype.MissileOrigin,
				TargetPoint = m_missileSkillPrototype.MissileTarget,
				IsFinalTarget = (m_numRemainingMissilesToFire == 0),
				MissileSettings = null,
				EnterCellAtDest = m_missileSkillPrototype.EnterCellOnReachTarget,
			});
			
			// With zero delay the next missile fires by direct recursion, so n missiles nest about
			// n calls; a positive delay schedules fireNextMissile instead. Both pass the skill's
			// Target, not the local target that open-cell mode may have replaced, so each shot
			// picks its own cell.
			if ((m_numRemainingMissilesToFire > 0) && m_missileSkillPrototype.AutoFireAllMissiles)
			{
				if (m_missileSkillPrototype.TimeBetweenMissilesInSeconds > 0f)
				{
					var delta = TimeSpan.FromSeconds(m_missileSkillPrototype.TimeBetweenMissilesInSeconds);
					m_fireNextMissileEvent = EventScheduler.Instance.AddEvent(delta, User, m_fireNextMissile);
				}
				else
				{
					fireMissile(Target);
				}
			}
			
			// Running keeps the action alive until a final arrival or the early-stop path calls
			// completeAction.
			return TurnAction.Status.Running;
		}

		private void fireNextMissile(object param)
		{
			// The handle is cleared first so ClearCurrentAction does not try to remove an event
			// that has already fired.
			m_fireNextMissileEvent.Clear();
			fireMissile(Target);
		}

		public override void ClearCurrentAction()
		{
			// Cancels a delayed shot that is still pending, so no missile fires after the action
			// is cleared.
			if (m_fireNextMissileEvent.IsValid())
			{
				EventScheduler.Instance.RemoveEvent(ref m_fireNextMissileEvent);
			}
			
			if (m_openCellsAroundTarget != null)
			{
				// Freeing the picker is required: loadOpenCellsAroundCoord refuses to build a new
				// pool while the old reference is set.
				m_openCellsAroundTarget.Free();
				m_openCellsAroundTarget = null;
			}

			base.ClearCurrentAction();
		}
		
		protected virtual float getMissileDamageMultiplier(CombatTarget target)
		{
			if (m_missileSkillPrototype.SplitDamageEvenlyAmongMissiles)
			{
				// An even split divides by the whole volley, fired plus remaining: with 4 missiles
				// each hit deals 0.25 of full damage.
				var missileCount = VolleyMissileCount;
				if (missileCount > 0)
				{
					return 1f / missileCount;
				}
			}
			
			return 1f;
		}

		public virtual Combat.Result OnMissileReachedTarget(Missile missile, CombatTarget target, bool isFinalTarget)
		{
			var combatResult = Combat.Result.None;
			
			if (m_trackActiveMissiles)
			{
				// A missile missing from the list is logged but still processed.
				if (!m_activeMissiles.Remove(missile))
				{
					Debug.LogErrorFormat("Missile {0} not found in active missile list for skill {1} with target {2}", missile, this, target);
				}
			}
			
			if (m_missileSkillPrototype.ScreenDecalPrefabs.Count > 0)
			{
				var player = target.TargetActor as Player;
				if (player != null)
				{
					var random = player.Random;

					// Decals apply only to a Player target; the duration is drawn from the
					// player's Random with ScreenDecalTurnsMax + 1 as the upper bound.
					var min = m_missileSkillPrototype.ScreenDecalTurnsMin;
					var max = m_missileSkillPrototype.ScreenDecalTurnsMax;
					var turns = random.Next(min, max + 1);
				
					var decalPrefab = m_missileSkillPrototype.ScreenDecalPrefabs.Random(random);
					player.AddScreenDecal(decalPrefab, turns);
				}
			}
			
			Actor hitActor = target.TargetActor;
			var damageMultiplier = getMissileDamageMultiplier(target);
			
			if (m_missileSkillPrototype.CombatOnReachTarget)
			{
				combatResult = DoCombat(target, damageMultiplier, Combat.CombatFlag.None);
			}
			
			if (m_missileSkillPrototype.ScanActorsAtTargetCellForCombat)
			{
				// Cell scanning runs only when the target has no actor, as with open-cell targets.
				// Each actor in the cell is re-checked with the same cost flags, but line of sight
				// is not ignored, and those combat results are not returned.
				if (hitActor == null)
				{
					var map = Map.Instance;
					var cell = map.GetCell(target.TargetCoord);
					if (cell != null)
					{
						foreach (var actor in cell.EnumerateActors())
						{
							var cellTarget = new CombatTarget(actor);
							
							var query = new TargetQuery(cellTarget);
							query.SetFlag(CanTargetFlags.IgnoreIgnoredByAIActorClass | CanTargetFlags.IgnoreMaterialCost | CanTargetFlags.IgnoreActionPointCost, true);
							if (CanTarget(ref query))
							{
								DoCombat(cellTarget, damageMultiplier, Combat.CombatFlag.None);
							}
						}
					}
				}
			}
			
			if (m_missileSkillPrototype.DestroyMissileAtTarget)
			{
				missile.Actor.Destroy();
			}
			
			// Only the missile flagged final completes the action, so earlier arrivals in a volley
			// leave it running.
			if (m_missileSkillPrototype.CompleteActionAtTarget && isFinalTarget)
			{
				completeAction(true);
			}
			
			return combatResult;
		}

		private void loadOpenCellsAroundCoord(Map map, MapCoord centerCoord, int radius)
		{
			// A pool that was not freed is kept as it is and the call logs an error.
			if (m_openCellsAroundTarget != null)
			{
				Debug.LogErrorFormat("Expected null picker for {0}", this);
				return;
			}
			
			m_openCellsAroundTarget = PickerManager.Instance.NewPicker<Cell>(map.Rand, null);

			// Candidates are cells in the filled circle that are open, revealing or revealed, and
			// have clear line of sight to both the center and the user; each one gets weight 1.
			foreach (var coordPair in Circle.FillEnumerate(centerCoord.X, centerCoord.Y, radius))
			{
				var cell = map.GetCell(coordPair.X, coordPair.Y);
				if (cell != null && cell.IsOpen())
				{
					if (cell.IsRevealingOrRevealed && cell.ClearLineOfSightTo(centerCoord) && cell.ClearLineOfSightTo(User.Coord))
					{
						m_openCellsAroundTarget.Add(cell, 1);
					}
				}
			}
		}

		private CombatTarget findOpenCellTargetAroundCoord(Map map, MapCoord coord)
		{
			if (map == null || coord == MapCoord.Invalid)
			{
				return CombatTarget.Invalid;
			}
			
			if (m_missileSkillPrototype.FireAtOpenCellsAroundTargetRadius <= 0)
			{
				return CombatTarget.Invalid;
			}
			
			if (m_openCellsAroundTarget == null)
			{
				loadOpenCellsAroundCoord(map, coord, m_missileSkillPrototype.FireAtOpenCellsAroundTargetRadius);
			}

			// Keeps choosing until it finds a cell that is still open, the picker runs out of
			// choices, or Choose fails. Each chosen cell is checked again because it may have
			// changed since the pool was built.
			for (; m_openCellsAroundTarget.NumChoices > 0; )
			{
				Cell cell;
				if (!m_openCellsAroundTarget.Choose(out cell))
				{
					break;
				}
				
				if (cell.IsOpen())
				{
					return new CombatTarget(cell);
				}
			}
			
			return CombatTarget.Invalid;
		}

		/// <summary>
		/// Default hooks for subclasses: on-hit effects play, and the fired and position-update
		/// hooks do nothing.
		/// </summary>
		public virtual bool PlayMissileOnHitEffects(Missile missile)
		{
			return true;
		}

		public virtual void OnMissileFired(Missile missile)
		{
		}

		public virtual void OnMissileUpdatePosition(Missile missile, TimeSpan timeTillTarget)
		{
		}

		public virtual void OnMissileNewLogicalCoord(Missile missile, MapCoord logicalCoord, MapCoord prevLogicalCoord)
		{
			var map = missile.Actor.Map;
			
			// Tells the cell the missile now logically occupies; a coordinate with no cell is
			// skipped.
			var missileCell = map.GetCell(logicalCoord);
			if (missileCell != null)
			{
				missileCell.OnMissileEnterLogicalCell(missile);
			}
		}

		private bool isRoomInTrackingInventory()
		{
            // With no tracking inventory, missiles do not enter cells and there is always room.
            var trackingInventory = GetRequiredTrackingInventory();
            if (trackingInventory != null)
            {
				// The minimum volley must fit in the remaining capacity. When
				// EnterCellMissileLimit is set, the count already held of this missile's actor
				// type must also stay below that limit.
				if (trackingInventory.RemainingCapacity() < m_missileSkillPrototype.MissileCountMin)
				{
					return false;
				}
				
				if (m_missileSkillPrototype.EnterCellMissileLimit > 0)
                {
					var missilePrefab = m_missileSkillPrototype.MissilePrefab;
					if (missilePrefab != null)
					{
						var actorPrefab = missilePrefab.GetComponent<Actor>();
						if (actorPrefab != null)
						{
							var numMissilesOfType = trackingInventory.GetCountOfType(actorPrefab);
							
							if (numMissilesOfType >= m_missileSkillPrototype.EnterCellMissileLimit)
							{
								return false;
							}
						}
					}
				}
			}
			
			return true;
		}

		public Inventory GetRequiredTrackingInventory()
		{
			var combatManager = CombatManager.Instance;

			// Missiles that enter a cell on arrival are tracked in the owner's summon inventory;
			// for other missiles this returns null.
			if (m_missileSkillPrototype.EnterCellOnReachTarget)
			{
				var inventory = Owner.GetInventoryByPrototype(combatManager.SummonInventoryPrototype, true);
				if (inventory == null)
				{
					Debug.LogErrorFormat("Unable to find or add summon inventory for skill {0}", this);
				}
				return inventory;
			}
			
			return null;
		}
	}
}
