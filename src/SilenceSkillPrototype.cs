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

    public SilenceSkillPrototype()
    {
    }

    public override AssemblyCSharp.Skill NewInstance(Actor owner)
    {
        return new SilenceSkill(this, owner);
    }
}
