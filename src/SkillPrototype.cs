using System;
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;


    /// <summary>
    /// All skills will autogenerate "TurnActionSkill" (a specialized TurnAction).
    /// There is only 1 TurnActionSkill per skill.
    /// </summary>
    public class SkillFamily : PropertyKeyComponent
    {
        public PackedSpriteEx           BookIconPrefab;
        public DamageType               SpecialEffectDamageTypePrefab;

        // Component overrides
        public override PropertyKeyComponentGroup.Enum PropertyGroupEnum
        {
            // Places the family in the SkillFamily property group, separate from the skills that
            // point at it through FamilyPrefab.
            get { return PropertyKeyComponentGroup.Enum.SkillFamily; }
        }
    }

	/// <summary>
	/// Authored data for one skill. Per-owner instances come from NewInstance, so a subclass can
	/// override it to hand out its own Skill type.
	/// </summary>
	public class SkillPrototype : PropertyKeyComponent
	{
		/// <summary>
		/// Animation loops to play back when executing a skill
		/// </summary>
		public enum AnimLoopPlayback
		{
			Never,
			Random,
		}

		/// <summary>
		/// When do we want to pay the action point cost of the ability?
		/// </summary>
		public enum ActionEndTrigger
		{
			/// <summary>
			/// ExecuteAnimationEnd is the zero value, so it is what ActionCompleteTrigger holds
			/// unless set otherwise.
			/// </summary>
			ExecuteAnimationEnd,    //!< Skill end executed at the end of the last execution anim.
			Manual,
		}

        public enum SoundTrigger
        {
            /// <summary>
            /// Unity serializes enums by number, so stored SoundLoopTrigger values keep their
            /// meaning only while these numbers stay the same. Custom (0) is the default.
            /// </summary>
            Custom          = 0,
            OnStartAction   = 100,
            OnContact       = 200// On every animation loop where the value is reaced at least once.
        }

        public enum CameraShakeTrigger
        {
            /// <summary>
            /// None is 0 and so the value CameraShakeAt holds unless set otherwise.
            /// </summary>
            None        = 0,
            Execute     = 100
        }

        /// <summary>
        /// Serializable so Unity stores each entry inline in the effect lists below.
        /// </summary>
        [Serializable]
        public class EffectPrefab
        {
            public Actor                ActorPrefab;
            public Sound                SoundPrefab;
            public Color                Color;
            public EffectPos            EffectPos;
        }

        /// <summary>
        /// Stored by index, so new positions belong at the end to keep existing assets pointing at
        /// the same choice. CellBase is the default.
        /// </summary>
        public enum EffectPos
        {
            /// <summary>
            /// The effect is spawned at the origin tile of the skill.
            /// </summary>
            CellBase,
            /// <summary>
            /// The effect is parented to the center of the target actor. OR at the origin
            /// if theres no target.
            /// </summary>
            ActorCenter,
            /// <summary>
            /// The effect is parented to the actor's missile point
            /// </summary>
            ActorMissilePoint
        }

        /// <summary>
        /// One damage type with its scale; the default DamageScale of 1.0 leaves the damage
        /// unchanged.
        /// </summary>
        [Serializable]
        public class Payload
        {
            public DamageType   DamageTypePrefab;       //!< Damage type to apply.
            public float        DamageScale = 1.0f;     //!< Scales the magnitude of the damage.
        }

        public SkillFamily              FamilyPrefab;
        public Boolean                  Equippable = true;                      //!< Can this skill be equipped by the actor
        public Boolean                  ExecutableViaTap = true;                //!< Can this skill be used via tapping an actor with a pointing device
        public Anim.Id                  AnimationExecute = Anim.Id.Invalid;     //!< Animation to play when executing the ability. Must be looping.
        /// <summary>
        /// A range of 1 counts as melee: IsRanged is true only above 1.
        /// </summary>
        public Int32                    MaxRangeInTiles = 1;                    //!< Tiles from target check when using the skill
        public Boolean                  RequiresRank = true;                    //!< Casting this skill requires the caster to have one or more ranks
        public Boolean                  RequiresTargetCell = true;              //!< Do we require a target cell
        public Boolean                  RequiresTargetFloor = true;             //!< Do we require a target cell with a valid floor? Cursor is a notable exception
        public Boolean                  RequiresRevealedLocation = true;        //!< Do we require the location be revealed to the user?
        /// <summary>
        /// Also carries the action point cost, which defaults to One.
        /// </summary>
        public SkillCost                Cost;                                   //!< Material, ... requirements to use the skill
        public Boolean                  SilenceDisables;                        //!< Whether the status effect silence can disable this skill (for racial abilities)
        public Boolean                  RestoreWardrobeOnComplete;              //!< We restore to the default wardrobe when this skill is complete
        public Boolean                  AllowSpecialQualityTargets = true;      //!< That can be part of a MonsterNest
        public Boolean                  AllowTargetWithStolenGoods = true;      //!< Can target actors that have stolen goods.
        public Boolean                  AllowTargetInvisible = true;            //!< Can target actors that are invisible.
        public Boolean                  AllowMoving = true;                     //!< False if this skills doesn't allow movement during execution
        public Boolean                  AllowActionsRestricted = true;          //!< False if this skill can't be executed when ActorFaction.AttackRestricted == true
        public Boolean                  AllowScaredOrFleeing = true;            //!< False if skill can't be used when actor is scared of target or fleeing
        public LocalizedText            DisplayName;                            //!< Name in the player UI
        public LocalizedText            DisplayDescription;                     //!< Description in the player UI
        public Interact.Priority        InteractPriority;                       //!< The interact tap priority for the generated command

        public Boolean                  RequireTargetHealth = true;             //!< The target requires a health component. For example: damage or self heal.
        public Boolean                  RequireTargetActor = true;              //!< The target needs to be an alive actor with valid health, faction, surface and display
        public Boolean                  RequireHostileToTargetActor = true;     //!< The targeted actor needs to be hostile to bulk generate skill commands.
        public Boolean                  RequireClearLineOfSight = true;         //!< Do we require a clear line of sight to the target?
        public Boolean                  ExecutableViaMove = false;              //!< Is this an interact that has a bumpPropagate (i.e. a skill that can be executed by pressing move keys)
        public Boolean                  ExecutableViaShortcut = false;          //!< This skill is executable via a shortcut key across the uidisplay. One and only 1 move interact should have this set to true (easiest to map with a single move shortcut)
        public Anim.Event               AnimExecuteUnlockEvent;                 //!< Anim event to unlock the animation controller after Start is called
        public ActionEndTrigger         ActionCompleteTrigger;                  //!< What triggers the skill to complete. Skill actions are scripted by the actions.
        public Boolean                  PathToWhenOutOfRange = false;           //!< Should we create a path to the target if we're out of range?
        public Boolean                  RequireTargetPlayer = false;            //!< Require the targeted actor to be the player?
        public Boolean                  RequireFriendlyToTargetActor = false;   //!< Require targetting friendies?
        public Boolean                  CanTargetAlongRay = false;              //!< If a skill has Ranged==0, it can still act like a ray and only target actors on specific axes
        public Int32                    CooldownInTurns = 0;                    //!< How many turns to cooldown between uses?
        public Boolean                  RequireTargetHasSilencableSkill = false;//!< The actor to target must be a spell caster and have a can-silnece skill to be a valid target.
        public Boolean                  RequireUserCanMove;                     //!< Does the user of the skill have to be able to move to use the skill?
        public Boolean                  AllowTargetSelf = false;                //!< Can the user target themselves?
        public Boolean                  SelfTargetLowPriority = false;          //!< Target self after all other targets (only if there are less than SeekTargetCount getting in range and selected)
        public Int32                    SeekTargetCountBase = 0;                //!< When searching for targets within range, there's a chance to continue looking after we've found one actor in range.
        public Int32                    MaxConcurrentScripted = 0;              //!< The maximum count of skills that can run at the same time (outside of the global action counts)
        public Single                   SoundLoopStopTimeInSeconds = 0.5f;      //!< When should the last SoundLoopPrefab cross-fade out? When 0 the sound is immediately terminated.

        public Sound                    SoundLoopPrefab;                        //!< Sound to play
        public SoundTrigger             SoundLoopTrigger;                       //!< When should the sound be started?

        public CameraShakeTrigger       CameraShakeAt;                          //!< When should the camera shake be triggered?
        public float                    CameraShakeTimeInSeconds;               //!< How long will the camera shake?

        public List<ModifierPrototype>  OnHitModifiers;                         //!< All modifiers to apply to every actor this skill hits
        public Boolean                  OnHitEffectWithoutTarget;               //!< Should the OnHit effect play when there is no target?
        public List<EffectPrefab>       OnHitEffects;                           //!< All on hit effects (sounds,particles, ...)
        public List<EffectPrefab>       OnCastEffects;                          //!< Triggered at the end of the execution phase if any action hits
        public List<EffectPrefab>       OnStartEffects;                         //!< Immediate effects triggered at the start of a skill.
        public List<EffectPrefab>       OnCombatEffects;                        //!< Played when proccing from combat
        public List<EffectPrefab>       OnCustomEffects01;                      //!< Custom effect sets played based on script triggers.
        public Boolean                  RequiresOwnerCharges;                   //!< Requires the user actor to have remaining charges to execute (wand of orin)
        public Boolean                  ActionOnInactiveIsOk = false;           //!< Can the actor of a skill be inactive when we try to use a skill (door summoned in a display and switching out between levels)
        public Boolean                  ActionOffScreenOk = false;              //!< Default false
        public Boolean                  AvoidReplicateTargets = false;          //!< Avoid target replication (i.e. destruct spells)
        public Boolean                  HallucinationCanUse = false;            //!< Can hallucinations perform this skill? (mostly used for effects where the player target doesn't take damage).
        public Boolean                  CombatProcAllowed = false;              //!< When set to true, this skill can be proced as combat action (if its equipped)

        /// <summary>
        /// Looked up by damage type in GetPayloadByDamageType; the first entry with a given type
        /// wins, so later duplicates are never returned.
        /// </summary>
        public List<Payload>            PayloadPrefab;

        // ---------------------------------------------------------------------
        // Accessors

        // Component overrides
        public override PropertyKeyComponentGroup.Enum PropertyGroupEnum
        {
            get { return PropertyKeyComponentGroup.Enum.Skill; }
        }

        /// <summary>
        /// Is this a ranged skill?
        /// </summary>
        public bool IsRanged
        {
            // Zero or negative ranges also count as not ranged.
            get { return MaxRangeInTiles > 1; }
        }

		public virtual Skill NewInstance(Actor owner)
		{
			// Base prototypes create a plain Skill bound to this prototype and its owner;
			// overrides supply specialized skills.
			return new Skill(this, owner);
        }

        /// <summary>
        /// Get a payload by damage type prefab
        /// </summary>
        public Payload GetPayloadByDamageType(DamageType damageTypePrefab)
        {
            // A null list and a list without a match both yield null.
            if (PayloadPrefab != null)
            {
                // Try find one that matches the damage type
                for (int i = 0; i < PayloadPrefab.Count; ++i)
                {
                    Payload payload = PayloadPrefab[i];
                    // A null damageTypePrefab matches an entry whose DamageTypePrefab is unset.
                    if (payload.DamageTypePrefab == damageTypePrefab)
                    {
                        return payload;
                    }
                }
            }

            // No payload
            return null;
        }

        /// <summary>
        /// Appends without clearing the caller's list and returns its total size, entries present
        /// before the call included. Example: a list already holding 2 types plus a prototype with
        /// 3 payloads returns 5. Unset or repeated damage types are added as they are.
        /// </summary>
        public int GetPayloadDamageTypes(List<DamageType> damageTypes)
        {
            if (PayloadPrefab != null)
            {
                for (int i = 0; i < PayloadPrefab.Count; ++i)
                {
                    Payload payload = PayloadPrefab[i];
                    damageTypes.Add(payload.DamageTypePrefab);
                }
            }

            return damageTypes.Count;
        }
	}
