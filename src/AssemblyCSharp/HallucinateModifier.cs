/*
 * Creates hallucinations for the owner while enabled and destroys them on disable, through
 * HallucinationManager.
 */
using UnityEngine;
using AssemblyCSharp;

public class HallucinateModifierPrototype : ModifierPrototype
{
    /// <summary>
    /// Has no tuning fields; the prototype only builds the modifier.
    /// </summary>
    public override AssemblyCSharp.Modifier NewInstance(AssemblyCSharp.Modifier parentModifier, ModifierCollection parentCollection, Actor source, int durationInTurns)
    {
        return new HallucinateModifier(parentModifier, parentCollection, this, source, durationInTurns);
    }
}

namespace AssemblyCSharp
{
    public class HallucinateModifier : Modifier
    {
        public HallucinateModifier(Modifier parentModifier, ModifierCollection parentCollection, HallucinateModifierPrototype prototype, Actor source, int durationInTurns)
            : base(parentModifier, parentCollection, prototype, source, durationInTurns)
        {
            // Intentionally empty
        }

        protected override void onModifierEnabled(bool enable)
        {
            // The base call runs before hallucinations are created or destroyed, in both
            // directions.
            base.onModifierEnabled(enable);

            if (enable == false)
                HallucinationManager.Instance.DestroyHallucinations();
            else
                HallucinationManager.Instance.CreateHallucinations(Owner);
        }
    }
}
