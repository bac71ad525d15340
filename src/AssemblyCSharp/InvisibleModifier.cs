/*
 * Hides the owner's wardrobe while enabled and drops any player targeting of the owner. Using a
 * skill, attacking, or surviving an attack switches the modifier off through Enable(false), so the
 * owner shows again.
 */
using UnityEngine;
using AssemblyCSharp;

public class InvisibleModifierPrototype : ModifierPrototype
{
    public override AssemblyCSharp.Modifier NewInstance(AssemblyCSharp.Modifier parentModifier, ModifierCollection parentCollection, Actor source, int durationInTurns)
    {
        return new InvisibleModifier(parentModifier, parentCollection, this, source, durationInTurns);
    }
}

namespace AssemblyCSharp
{
    using Result = Combat.Result;
    using CombatFlag = Combat.CombatFlag;

    public class InvisibleModifier : Modifier
    {
        public InvisibleModifier(Modifier parentModifier, ModifierCollection parentCollection, InvisibleModifierPrototype prototype, Actor source, int durationInTurns)
            : base(parentModifier, parentCollection, prototype, source, durationInTurns)
        {
            // Intentionally empty
        }

        protected override void onModifierEnabled(bool enable)
        {
            base.onModifierEnabled(enable);

            // Owners without a wardrobe skip the hide but still clear targeting.
            Wardrobe wardrobe = Owner.Wardrobe;
            if (wardrobe != null)
            {
                wardrobe.WardrobeHide(enable);
            }

            // If the player is currently targeting us, clear.
            CombatDisplay combatDisplay = CombatDisplay.Instance;
            if (combatDisplay != null && combatDisplay.Target == Owner)
            {
                combatDisplay.HideDisplay();
            }
        }

        private void removeInvisibility()
        {
            Enable(false);
        }

        /// <summary>
        /// In each of these hooks the base handling runs before invisibility is removed.
        /// </summary>
        public override void OnStartSkillAction(ActionSkill action)
        {
            base.OnStartSkillAction(action);
            removeInvisibility();
        }

        public override void OnAttacking(Actor target)
        {
            base.OnAttacking(target);
            removeInvisibility();
        }

        public override Result OnAttacked(Actor source, Actor instrument, DamagePayload incomingDamage, CombatFlag flags = CombatFlag.None)
        {
            Result result = base.OnAttacked(source, instrument, incomingDamage, flags);

            // A result that includes Died leaves the modifier as it is; the result is returned
            // unchanged either way.
            if ((result & Result.Died) == 0) // If we didn't die from the attack we should break invisibility
            {
                removeInvisibility();
            }

            return result;
        }
    }
}
