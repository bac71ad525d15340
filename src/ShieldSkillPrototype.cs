/*
 * Modifier skill prototype whose NewInstance creates a ShieldSkill for the given owning actor.
 */
using Assets.Events;
using UnityEngine;
using WardrobeExt;

public class ShieldSkillPrototype : ModifierSkillPrototype
{
    public ShieldSkillPrototype()
    {
    }

    public override AssemblyCSharp.Skill NewInstance(Actor owner)
    {
        return new ShieldSkill(this, owner);
    }
}
