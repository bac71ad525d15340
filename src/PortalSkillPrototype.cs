/*
 * Settings for PortalSkill: portal prefab, open sustain time and whether the caster enters or
 * exits; NewInstance builds the skill.
 */
using AssemblyCSharp;

public class PortalSkillPrototype : SkillPrototype
{
	public Portal PortalPrefab;
	public float PortalOpenSustainTimeInSeconds = 1f;
	
	public enum Behavior
	{
		EnterPortal = 100,
		ExitPortal = 200,
	}
	public Behavior PortalBehavior = Behavior.EnterPortal;

	public override Skill NewInstance(Actor owner)
	{
		return new PortalSkill(this, owner);
	}
}
