/*
 * Freezes the owner's animations and restricts its movement while enabled, and ends the freeze
 * when the owner dies.
 */
using UnityEngine;
using AssemblyCSharp;

public class FreezeModifierPrototype : ModifierPrototype
{
	/// <summary>
	/// Tint for the frozen look; FreezeModifier itself does not read it.
	/// </summary>
	public Color FreezeColor = Color.cyan;

	public override AssemblyCSharp.Modifier NewInstance(AssemblyCSharp.Modifier parentModifier, ModifierCollection parentCollection, Actor source, int durationInTurns)
    {
        return new FreezeModifier(parentModifier, parentCollection, this, source, durationInTurns);
    }
}

namespace AssemblyCSharp
{
	public class FreezeModifier : Modifier
    {
        public FreezeModifier(Modifier parentModifier, ModifierCollection parentCollection, FreezeModifierPrototype prototype, Actor source, int durationInTurns)
            : base(parentModifier, parentCollection, prototype, source, durationInTurns)
        {
            FreezePrototype = prototype;
        }

        public FreezeModifierPrototype FreezePrototype { get; private set; }

        protected override void onModifierEnabled(bool enable)
        {
            // Animations and the log line follow enable both ways; movement restriction is a
            // counted property, so each Increment on enable is paired with a Decrement on disable.
            Owner.FreezeAnimations(enable);
            Debug.Log(Owner.TranslateDisplayName() + (enable ? " is frozen" : " thaws"));

			if (enable)
            {

				Owner.Properties.Increment(Property.MovementRestricted);
				// Actions already under way are cancelled so a frozen actor does not finish
				// something it started.
				Owner.CancelActions(ActionManager.CancelFlag.None);
			}
			else
            {
				Owner.Properties.Decrement(Property.MovementRestricted);
			}

            base.onModifierEnabled(enable);
        }

		public override void OnDie(Actor killer)
		{
			base.OnDie(killer);

			// Runs after base.OnDie, so the freeze ends on death instead of running out its turns.
			// The collection removes it itself when the prototype says so.
			if (!Prototype.RemoveOnDeath)
				DestroyModifier();
		}
	}
}
