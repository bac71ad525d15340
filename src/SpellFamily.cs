/// <summary>
/// A school of magic (fire, water, ...) that spells belong to; ranks in it raise its spells.
/// </summary>
public class SpellFamily : SkillFamily
{
}
