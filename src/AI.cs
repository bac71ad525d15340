using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The mind of an actor the game plays: on each of the actor's turns it picks a skill and a
/// target among the hostile actors it is aware of, the closest first. With none in reach it walks
/// towards the closest one it could reach, and with none at all it wanders. Only an actor with a
/// Locomotor moves. Its actor tells it when it is ready, when a turn begins, when it dies and
/// when it is saved or loaded.
/// </summary>
public class AI : ArchiveComponent
{
    public enum Stance
    {
        Melee,
        Ranged,
    }

    /// <summary>
    /// Something that makes an actor of a quality flee; a quality lists them.
    /// </summary>
    [System.Serializable]
    public class ScaredEvent
    {
    }

    /// <summary>
    /// How many tiles away the actor notices others.
    /// </summary>
    public int AwarenessRadius = 6;

    private Actor m_actor;
    private SkillDecisions m_skillDecisions = new SkillDecisions();
    private NavPath m_path = new NavPath();

    public Actor Actor
    {
        get
        {
            if (m_actor == null)
            {
                m_actor = GetComponent<Actor>();
            }
            return m_actor;
        }
    }

    /// <summary>
    /// A skill action on the nearest target in reach, melee before ranged. With no target in
    /// reach, a step towards the closest target out of reach, melee options first; failing that,
    /// a wander step. Null when the actor does none of these.
    /// </summary>
    public virtual TurnAction GenerateAction()
    {
        m_skillDecisions.Collect(Actor, AwarenessRadius, null);
        int numMelee = m_skillDecisions.GetNumOptions(SkillDecisions.OptionType.Melee);
        int numRanged = m_skillDecisions.GetNumOptions(SkillDecisions.OptionType.Ranged);
        if (numMelee == 0 && numRanged == 0)
        {
            SkillDecisions.OptionType outOfRange = (m_skillDecisions.GetNumOptions(SkillDecisions.OptionType.MeleeOutOfRange) > 0)
                ? SkillDecisions.OptionType.MeleeOutOfRange : SkillDecisions.OptionType.RangedOutOfRange;
            TurnAction move = null;
            if (m_skillDecisions.GetNumOptions(outOfRange) > 0)
            {
                move = generateMoveTowards(m_skillDecisions.GetClosestTargetForOptionByPath(this, outOfRange));
            }
            return (move != null) ? move : generateWander(Actor);
        }
        Stance stance = selectStance(numRanged, numMelee, m_skillDecisions);
        SkillDecisions.OptionType optionType = (stance == Stance.Melee && numMelee > 0) || numRanged == 0
            ? SkillDecisions.OptionType.Melee : SkillDecisions.OptionType.Ranged;
        return m_skillDecisions.CreateActionForRandomClosestTarget(Actor, optionType);
    }

    /// <summary>
    /// Melee whenever a melee option exists.
    /// </summary>
    protected virtual Stance selectStance(int numRangedOptionsTotal, int numMeleeOptionsTotal, SkillDecisions skillDecisions)
    {
        return (numMeleeOptionsTotal > 0) ? Stance.Melee : Stance.Ranged;
    }

    /// <summary>
    /// A step in a random direction the actor can step in; null when it can step nowhere.
    /// </summary>
    protected virtual TurnAction generateWander(Actor actor)
    {
        if (actor.Locomotor == null)
        {
            return null;
        }
        int first = actor.Random.Next(8);
        for (int i = 0; i < 8; i++)
        {
            Map.Direction direction = (Map.Direction)((first + i) % 8);
            if (ActionMove.CanMove(actor, direction))
            {
                return ActionManager.Instance.NewActionMove(actor, direction, TurnAction.Run.Parallel, TurnAction.ActionPointCost.One);
            }
        }
        return null;
    }

    /// <summary>
    /// The first step of the path to the target, with the path flags of getPathFlags; null when
    /// the actor can't move, there is no path, the target is already next to it or the step is
    /// blocked.
    /// </summary>
    protected TurnAction generateMoveTowards(Actor target)
    {
        Actor actor = Actor;
        if (target == null || actor.Locomotor == null || !actor.IsInWorld() || !target.IsInWorld() || target.Map != actor.Map)
        {
            return null;
        }
        Skill meleeSkill;
        Pathfinder.PathFlag pathFlags = getPathFlags(out meleeSkill);
        if (!actor.Map.Pathfinder.FindPath(actor, actor.Coord, target.Coord, m_path, pathFlags))
        {
            return null;
        }
        MapCoord step = m_path.StepForward();
        if (step == MapCoord.Invalid || step == target.Coord)
        {
            return null;
        }
        Map.Direction direction = Map.CoordDeltaToDirection(step - actor.Coord);
        if (!ActionMove.CanMove(actor, direction))
        {
            return null;
        }
        return ActionManager.Instance.NewActionMove(actor, direction, TurnAction.Run.Parallel, TurnAction.ActionPointCost.One);
    }

    /// <summary>
    /// How the actor's paths are searched. The base searches with no flags and names no melee
    /// skill to clear the way with.
    /// </summary>
    protected virtual Pathfinder.PathFlag getPathFlags(out Skill meleeSkill)
    {
        meleeSkill = null;
        return Pathfinder.PathFlag.None;
    }

    /// <summary>
    /// Told when one of the actor's skill actions starts.
    /// </summary>
    public virtual void OnSkillActionStarted(ActionSkill action)
    {
    }

    /// <summary>
    /// Told once the actor is created and placed, or loaded.
    /// </summary>
    public virtual void OnActorReady(Actor actor)
    {
    }

    /// <summary>
    /// Told when a turn begins, after the actor's modifiers took theirs; Invalid when the actor is
    /// gone and takes no part in the turn.
    /// </summary>
    public virtual Actor.NewTurnResult OnNewTurn(int turnNumber)
    {
        return Actor.NewTurnResult.Ok;
    }

    /// <summary>
    /// Told when the actor dies, while it still stands where it died.
    /// </summary>
    public virtual void OnDie()
    {
    }

    /// <summary>
    /// Told when a pool takes the actor back for reuse.
    /// </summary>
    public virtual void OnReturningToPool()
    {
    }

    /// <summary>
    /// Steps on the shortest walk to the target's cell; NavPath.LengthNone when there is no way.
    /// </summary>
    public int PathLengthTo(Actor target)
    {
        Map map = Actor.Map;
        if (map == null || target == null || !Actor.IsInWorld() || !target.IsInWorld())
        {
            return NavPath.LengthNone;
        }
        if (!map.Pathfinder.FindPath(Actor, Actor.Coord, target.Coord, m_path))
        {
            return NavPath.LengthNone;
        }
        return m_path.Length;
    }
}
