/*
 * Prototype whose NewInstance builds a SilenceModifier, passing itself as the prototype along with
 * the given arguments.
 */
using UnityEngine;
using AssemblyCSharp;

public class SilenceModifierPrototype : ModifierPrototype 
{
	public override Modifier NewInstance(Modifier parentModifier, ModifierCollection parentCollection, Actor source, int durationInTurns)
	{
		return new SilenceModifier(parentModifier, parentCollection, this, source, durationInTurns);
	}
}
