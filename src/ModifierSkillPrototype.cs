/*
 * Settings for ModifierSkill: the modifier, its rank-scaled duration range, targeting
 * restrictions, source application, connect effect and add trigger; NewInstance builds the skill.
 */
using AssemblyCSharp;

public class ModifierSkillPrototype : SkillPrototype
{
	public ModifierPrototype ModifierPrototype;
	public int ModifierDurationInTurnsMin;
	public int ModifierDurationInTurnsMax;
	
	public int IgnoreTargetsWithModifierAppliedWithinTurnCount;
	public bool CanTargetModifierAlreadyPresent = true;
	public bool AlsoApplyToSource;
	
	public WardrobeEffect ConnectEffectAtSource;
	
	public enum AddModTrigger
	{
		OnDoSkill = 100,
		Custom = 200,
	}
	
	public AddModTrigger AddModifierTrigger = AddModTrigger.OnDoSkill;
	
	public override Skill NewInstance(Actor owner)
	{
		return new ModifierSkill(this, owner);
	}
}
