using AssemblyCSharp;

/// <summary>
/// The skill an egg hatches with.
/// </summary>
public class HatchSkillPrototype : SkillPrototype
{
    public override Skill NewInstance(Actor owner)
    {
        return new HatchSkill(this, owner);
    }
}
