/*
 * Fires through the owner's Swarm component instead of launching a missile directly, and reports
 * missile arrivals back to that swarm after the base combat handling.
 */
using AssemblyCSharp;
using UnityEngine;

public class SwarmAttackSkill : MissileSkill
{
    new public SwarmAttackSkillPrototype SwarmAttackPrototype;
    
    Swarm m_swarm;

    public SwarmAttackSkill(SwarmAttackSkillPrototype prototype, Actor owner)
        : base(prototype, owner)
    {
        SwarmAttackPrototype = prototype;
        // Looked up once, so an owner without a Swarm component leaves this null, and every fire
        // is cancelled.
        m_swarm = owner.GetComponent<Swarm>();
    }

    protected override TurnAction.Status fireMissile(CombatTarget target, bool ignoreClearLOS = false)
    {
        if (m_swarm == null)
        {
            Debug.LogErrorFormat("No swarm for attack skill {0}", this);
            return TurnAction.Status.Cancelled;
        }

        // A refused swarm attack cancels the turn action; otherwise it stays Running while the
        // missile travels.
        if (!m_swarm.Attack(target, this))
            return TurnAction.Status.Cancelled;
        return TurnAction.Status.Running;
    }

    public override Combat.Result OnMissileReachedTarget(Missile missile, CombatTarget target, bool isFinalTarget)
    {
        Combat.Result result = base.OnMissileReachedTarget(missile, target, isFinalTarget);
        if (m_swarm != null)
            m_swarm.OnMissileReachedTarget(missile);
        else
            Debug.LogErrorFormat("Skill {0} has no swarm instance", this);
        // Runs with or without a swarm, after the base and swarm handlers have used the missile,
        // unless the base has destroyed it already.
        if (!MissileSkillPrototype.DestroyMissileAtTarget)
            missile.Actor.Destroy();
        return result;
    }
}
