using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The mind of an actor the game plays: on each of the actor's turns it picks a skill and a
/// target among the hostile actors it is aware of, the closest first.
/// </summary>
public class AI : MonoBehaviour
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
    /// A skill action on the nearest target in reach, melee before ranged; null when no skill
    /// reaches a target.
    /// </summary>
    public virtual TurnAction GenerateAction()
    {
        m_skillDecisions.Collect(Actor, AwarenessRadius, null);
        int numMelee = m_skillDecisions.GetNumOptions(SkillDecisions.OptionType.Melee);
        int numRanged = m_skillDecisions.GetNumOptions(SkillDecisions.OptionType.Ranged);
        if (numMelee == 0 && numRanged == 0)
        {
            return null;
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
    /// Told when one of the actor's skill actions starts.
    /// </summary>
    public virtual void OnSkillActionStarted(ActionSkill action)
    {
    }

    /// <summary>
    /// Steps on the shortest walk to the target's cell; -1 when there is no way.
    /// </summary>
    public int PathLengthTo(Actor target)
    {
        Map map = Actor.Map;
        if (map == null || target == null || !Actor.IsInWorld() || !target.IsInWorld())
        {
            return -1;
        }
        if (!map.Pathfinder.FindPath(Actor, Actor.Coord, target.Coord, m_path))
        {
            return -1;
        }
        return m_path.Length;
    }
}
