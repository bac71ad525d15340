/*
 * Prototype whose instances are swarm attack skills bound to their owner.
 */
using AssemblyCSharp;

public class SwarmAttackSkillPrototype : MissileSkillPrototype
{
    public override Skill NewInstance(Actor owner)
    {
        return new SwarmAttackSkill(this, owner);
    }
}
