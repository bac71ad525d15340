/*
 * Configuration component for one kind of modifier: default duration, stacking rule, initial
 * properties, effects and sounds, removal triggers and saving. ModifierCollection.AddModifier
 * reads these fields and calls NewInstance, which derived prototypes override to build their own
 * Modifier subclass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AssemblyCSharp;
using System;

public class ModifierPrototype : PropertyKeyComponent
{
	public enum Stacking
	{
		TakeFirst,
		TakeLast,
		Stack,
		TakeLongest,
	}

	public enum Style
	{
		Negative = 100,
		Positive = 200,
	}

	public ModifierPrototype()
	{
	}

	public override PropertyKeyComponentGroup.Enum PropertyGroupEnum
	{
		get { return PropertyKeyComponentGroup.Enum.Modifier; }
	}

	/// <summary>
	/// Zero means instances never count down, since PassTime only ages positive counts.
	/// </summary>
	public int								DurationInTurnsDefault;
	public LocalizedText					DisplayName;
	public Stacking							StackingBehavior	= Stacking.TakeLast;
	public PropertyCollectionPrototype		InitialProperties;
	public List<Actor>						EffectsOnEnable;
	public Sound							SoundOnEnable;
	public List<Actor>						EffectsOnDisable;
	public Sound							SoundOnDisable;
	public List<Actor>						EffectOnDie;
	public SpriteRoot						HudIconPrefab;

	public bool								RemoveInTower;
	public bool								RemoveOnCeremony;
	public bool								RemoveOnDeath						= false;
	public bool								RemoveOnDetectHidden				= false;
	public bool								RemoveOnConversation				= false;
	/// <summary>
	/// Adding a modifier of this prototype destroys any root modifier of the named prototype.
	/// </summary>
	public ModifierPrototype				NullifyModifierPrototype;

	public bool								Saved								= true;
	public Style							ModifierStyle						= Style.Negative;

	public bool TrackLastAppliedTurn = false;

	public virtual Modifier NewInstance(Modifier parentModifier, ModifierCollection parentCollection, Actor source, int durationInTurns)
	{
		return new Modifier(parentModifier, parentCollection, this, source, durationInTurns);
	}
}
