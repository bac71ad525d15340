using UnityEngine;
using Assets.Events;

public class SilenceSkillPrototype : ModifierSkillPrototype
{
    public WardrobeEffect CastEffectAtSource;
    public WardrobeEffect RingInEffects;
    /// <summary>
    /// Seconds the cast loop plays before the silence is applied; read by SilenceSkill.DoSkill.
    /// </summary>
    public float AnimLoopTimeInSeconds = 1.5f;

    /// <summary>
    /// The skill adds its silence itself once the cast loop ends, so by default it leaves the
    /// ModifierSkill trigger to it.
    /// </summary>
    public SilenceSkillPrototype()
    {
        AddModifierTrigger = AddModTrigger.Custom;
    }

    public override AssemblyCSharp.Skill NewInstance(Actor owner)
    {
        return new SilenceSkill(this, owner);
    }
}
