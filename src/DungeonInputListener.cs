using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The dungeon's input. A tap on the map gives player one its next command: on a hostile actor
/// an attack with the first equipped skill that can target it, on something usable within reach
/// its use, on another floor cell a step along the path to it; while a spell is selected in the
/// shortcut bar, a cast of it at the hostile actor, else at the cell. A drag pans the world camera
/// within the map.
/// </summary>
public class DungeonInputListener : GameModeInputListener
{
	private Vector3 m_dragScreenPos;
	private bool m_isTrackingPress;
	private bool m_hasScrolled;
	private NavPath m_path = new NavPath();

	public override InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
	{
		InputEvent.EventResult result = base.ProcessInputEvent(inputEvent);
		if (result == InputEvent.EventResult.Consumed)
			return result;

		Map map = inputEvent.MapBase as Map;
		Camera worldCamera = inputEvent.WorldCamera;

		switch (inputEvent.Action)
		{
			case InputEvent.EventAction.Press:
				// A press on the UI is the UI's.
				if (EZUIManager.Instance.FindControl(inputEvent.ScreenPosition) != null)
					break;
				m_dragScreenPos = inputEvent.ScreenPosition;
				m_isTrackingPress = true;
				m_hasScrolled = false;
				result = InputEvent.EventResult.Consumed;
				break;

			case InputEvent.EventAction.Drag:
				if (m_isTrackingPress && map != null)
				{
					// The world point under the press stays under the finger.
					Vector3 worldOffset = worldCamera.ScreenToWorldPoint(m_dragScreenPos) - worldCamera.ScreenToWorldPoint(inputEvent.ScreenPosition);
					Vector3 newCameraPosition = worldCamera.transform.position + worldOffset;
					Vector3 min = map.MapToWorld(new MapCoord(0, map.Height - 1));
					Vector3 max = map.MapToWorld(new MapCoord(map.Width - 1, 0));
					newCameraPosition.x = Mathf.Clamp(newCameraPosition.x, min.x, max.x);
					newCameraPosition.y = Mathf.Clamp(newCameraPosition.y, min.y, max.y);
					worldCamera.transform.position = newCameraPosition;
					m_dragScreenPos = inputEvent.ScreenPosition;
					m_hasScrolled = true;
					result = InputEvent.EventResult.Consumed;
				}
				break;

			case InputEvent.EventAction.Release:
			case InputEvent.EventAction.Tap:
			case InputEvent.EventAction.ReleaseOff:
				if (m_isTrackingPress)
				{
					if (!m_hasScrolled && map != null && inputEvent.Player != null)
					{
						Vector3 local = map.transform.InverseTransformPoint(worldCamera.ScreenToWorldPoint(inputEvent.ScreenPosition));
						Cell cell = map.GetCell(Mathf.RoundToInt(local.x), Mathf.RoundToInt(-local.y));
						TurnAction command = (cell != null && inputEvent.Player.IsInWorld()) ? newCommand(inputEvent.Player, cell) : null;
						if (command != null)
							inputEvent.Player.CommandStack.Push(command);
					}
					m_isTrackingPress = false;
					m_hasScrolled = false;
					result = InputEvent.EventResult.Consumed;
				}
				break;
		}

		return result;
	}

	/// <summary>
	/// The player's command for a tap on the cell; null when the tap asks for nothing the player
	/// can do: a wall, the player's own cell with nothing to use, a cell with no path to it.
	/// </summary>
	private TurnAction newCommand(Player player, Cell cell)
	{
		ActionManager actionManager = ActionManager.Instance;
		Spell spell = ShortcutSlot.GetSelectedSpell(player);
		bool usable = false;
		foreach (Actor actor in cell.EnumerateActors())
		{
			if (actor.IsAlive() && player.IsHostileTo(actor, true))
				return newAttack(player, new CombatTarget(actor), spell);
			usable |= actor.Usable != null;
		}
		if (spell != null)
			return newAttack(player, new CombatTarget(cell), spell);
		if (usable && cell.TileDistanceTo(player.Coord) <= 1)
			return actionManager.NewActionUse(player, cell.Coord, Interact.Method.Tap, TurnAction.Run.Blocking, TurnAction.ActionPointCost.One);

		if (!cell.IsFloor || cell.Coord == player.Coord || !player.Map.Pathfinder.FindPath(player, player.Coord, cell.Coord, m_path))
			return null;
		Map.Direction direction = Map.CoordDeltaToDirection(m_path.StepForward() - player.Coord);
		if (!ActionMove.CanMove(player, direction))
			return null;
		return actionManager.NewActionMove(player, direction, TurnAction.Run.Parallel, TurnAction.ActionPointCost.One);
	}

	/// <summary>
	/// A skill action at the target: with a spell selected that spell's, whose slot's using mark
	/// clears as it executes, else the first of the player's equipped skills that can target it.
	/// With none, the first skill's refusal is told (a cost not met, else no target over the
	/// player) and null returned.
	/// </summary>
	private TurnAction newAttack(Player player, CombatTarget combatTarget, Spell spell)
	{
		Skill refusedSkill = null;
		Skill.CanTargetResult refusal = new Skill.CanTargetResult();
		foreach (Skill skill in (spell != null) ? new List<Skill> { spell.ExecuteSkill } : player.Combat.EquippedSkills)
		{
			Skill.TargetQuery query = new Skill.TargetQuery(combatTarget);
			query.Context = Interact.Method.Tap;
			if (skill.CanTarget(ref query))
			{
				ActionSkill action = ActionManager.Instance.NewActionSkill(player, skill, combatTarget, Interact.Method.Tap, ActionSkill.InitFlag.None) as ActionSkill;
				if (action != null && spell != null)
					action.ClearShortcutVisualOnExecute(spell.InventoryLocation);
				return action;
			}
			if (refusedSkill == null)
			{
				refusedSkill = skill;
				refusal = query.Result;
			}
		}
		if (refusedSkill != null && (refusal.Flags & Skill.CanTargetResult.Flag.CostNotMet) != 0)
			player.SkillCostNotMet(refusedSkill, refusedSkill.UserMeetsCostRequirements(player, SkillCost.RequirementOption.None));
		else if (refusedSkill != null)
		{
			Debug.Log(player + " cannot use " + refusedSkill + " on " + combatTarget + ": " + refusal.Flags);
			FloatyManager.Instance.NewText(player, FloatyManager.TextId.NoTargets);
		}
		return null;
	}
}
