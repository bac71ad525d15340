/*
 * Shield variant of the prototype: holds the three orb prefabs and the percent thresholds and
 * colors ShieldModifier uses, and NewInstance builds a ShieldModifier.
 */
using UnityEngine;
using AssemblyCSharp;

public class ShieldModifierPrototype : ModifierPrototype
{
	public Actor OrbOnEnabledPrefab;
	public Actor OrbOnHitPrefab;
	public Actor OrbOnCollapsedPrefab;

	[Range(0.0f, 1.0f)]	public float ThresholdPercentLow = .5f;
	[Range(0.0f, 1.0f)]	public float ThresholdPercentCritical = .2f;

	public Color ColorShieldLow = Color.yellow;
	public Color ColorShieldCritical = Color.red;

	public override Modifier NewInstance(Modifier parentModifier, ModifierCollection parentCollection, Actor source, int durationInTurns)
	{
		return new ShieldModifier(parentModifier, parentCollection, this, source, durationInTurns);
	}
}
