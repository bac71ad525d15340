using AssemblyCSharp;

/// <summary>
/// The skill that takes its user to a place next to its owner.
/// </summary>
public class TeleportToOwnerSkillPrototype : SkillPrototype
{
    public override Skill NewInstance(Actor owner)
    {
        return new TeleportToOwnerSkill(this, owner);
    }
}
