using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The swarm an actor attacks with: an attack sends the swarm attack skill's missiles, as many as
/// the skill chose for the volley, out from the user's cell at the target, all at once, and the
/// last to arrive completes the action. A swarm attacks again only once every missile it sent has
/// reached its target.
/// </summary>
public class Swarm : MonoBehaviour
{
    private int m_missilesOut;

    /// <summary>
    /// False, with nothing fired, for an invalid target, while missiles are still out, or when no
    /// missile could be made.
    /// </summary>
    public bool Attack(CombatTarget target, SwarmAttackSkill skill)
    {
        if (!target.IsValid() || m_missilesOut > 0)
        {
            return false;
        }
        MissileSkillPrototype prototype = skill.MissileSkillPrototype;
        Actor user = skill.User;
        Missile last = null;
        for (int i = 0; i < skill.VolleyMissileCount; i++)
        {
            Missile missile = user.Map.CreateActorAtCoord<Missile>(new ActorSpec(prototype.MissilePrefab), user.Coord);
            if (missile == null)
            {
                break;
            }
            m_missilesOut++;
            missile.Fire(new Missile.FireSettings()
            {
                Map = user.Map,
                SourceSkill = skill,
                Target = target,
                OriginPoint = prototype.MissileOrigin,
                TargetPoint = prototype.MissileTarget,
                EnterCellAtDest = prototype.EnterCellOnReachTarget,
            });
            last = missile;
        }
        if (last == null)
        {
            return false;
        }
        last.BecomeFinalMissile();
        return true;
    }

    public void OnMissileReachedTarget(Missile missile)
    {
        m_missilesOut--;
    }
}
