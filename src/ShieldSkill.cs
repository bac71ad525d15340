/// <summary>
/// The modifier skill that raises a damage shield (a ShieldModifier) on its target.
/// </summary>
public class ShieldSkill : ModifierSkill
{
    public ShieldSkill(ShieldSkillPrototype prototype, Actor owner)
        : base(prototype, owner)
    {
    }
}
