/*
 * Drives an actor that hatches after a random number of turns and then triggers one
 * weighted-random effect: spawning an enemy from the map's generator list, or scattering electric
 * fields around itself. OnActorReady schedules the hatch turn. From then on, GenerateAction casts
 * the hatch skill, and OnNewTurn calls Hatch directly when the actor's cell is neither revealing
 * nor revealed. Hatch clears the schedule, runs the effect, marks the actor unsaved and can kill
 * it, while OnDie leaves a splat only if no hatch happened. An m_hatchTurn of zero means no hatch
 * is pending, and OnReturningToPool resets it so a pooled instance schedules again.
 */
using UnityEngine;
using System.Collections.Generic;
using AssemblyCSharp;

public class HatchAI : AI 
{
    public enum EffectId
    {
        None = 0,
        ElectricFields = 100,
        SummonEnemy = 200,
    }

    [System.Serializable]
    public class Effect
    {
        public EffectId EffectId;
        /// <summary>
        /// Relative chance used by selectEffect. Entries with a weight of 0 or less are never
        /// offered to the picker.
        /// </summary>
        public int Weight;
    }

    /// <summary>
    /// This range is inclusive: with 3 and 5, the hatch lands 3, 4 or 5 turns after the actor
    /// becomes ready.
    /// </summary>
    public int HatchInTurnsMin = 3;
    public int HatchInTurnsMax = 5;
    public HatchSkillPrototype HatchSkillPrototype;
    public Sound HatchSound;
    public Actor SplatEffectPrefab;
    public List<Effect> Effects;

    /// <summary>
    /// Inclusive range for how many electric fields to try to spawn.
    /// </summary>
    public int FieldCountMin = 3;
    public int FieldCountMax = 4;
    public Actor ElectricFieldPrefab;
    public Color ElectricFieldColor = UnityEngine.Color.yellow;
    /// <summary>
    /// Inclusive lifetime range, applied through Next(min, max + 1).
    /// </summary>
    public int FieldLifetimeInTurnsMin = 3;
    public int FieldLifetimeInTurnsMax = 4;

    private Skill   m_hatchSkill;
    /// <summary>
    /// Absolute turn number at which hatching is due; 0 means nothing is scheduled.
    /// </summary>
    private int     m_hatchTurn;
    /// <summary>
    /// Set by Hatch so that OnDie can tell a hatch from an ordinary death.
    /// </summary>
    private bool    m_hatched;

    public override void OnReturningToPool()
    {
        m_hatchTurn = 0;
        m_hatched = false;
        base.OnReturningToPool();
    }

    public override TurnAction GenerateAction()
    {
        // Once the hatch turn arrives, the actor spends its turn casting the hatch skill on
        // itself. If no action can be created, the base AI acts instead.
        if (m_hatchTurn > 0 && ActionManager.Instance.CurrentTurn >= m_hatchTurn)
        {
            if( m_hatchSkill == null)
            {
                m_hatchSkill = HatchSkillPrototype.NewInstance(this.Actor);
            }

            CombatTarget target = new CombatTarget(this.Actor);
            TurnAction action = ActionManager.Instance.NewActionSkill(Actor, m_hatchSkill, target, Interact.Method.Tap, ActionSkill.InitFlag.None);

            if (action != null)
            {
                return action;
            }
        }

        return base.GenerateAction();
    }

    public override void OnActorReady(Actor actor)
    {
        base.OnActorReady(actor);

        // Scheduling happens only while m_hatchTurn is 0. Next(range + 1) gives 0 to range, so
        // with min 3 and max 5, hatchInTurns is 3, 4 or 5, added to the current turn.
        if (m_hatchTurn == 0 && HatchSkillPrototype != null)
        {
            int hatchRange = (HatchInTurnsMax - HatchInTurnsMin);
            int hatchDelta = actor.Random.Next(hatchRange + 1);
            int hatchInTurns = HatchInTurnsMin + hatchDelta;

            m_hatchTurn = ActionManager.Instance.CurrentTurn + hatchInTurns;
        }
    }

    public override bool Transfer(Archive archive)
    {
        if (!base.Transfer(archive))
        {
            return false;
        }

        // Only the hatch turn is archived, after the base data.
        archive.TransferInt(ref m_hatchTurn);

        return true;
    }

    public override Actor.NewTurnResult OnNewTurn(int turnNumber)
    {
        if (m_hatchTurn > 0 && turnNumber >= m_hatchTurn)
        {
            // The hatch runs without feedback and kills the actor. A successful hatch returns
            // Invalid instead of running the base turn logic.
            if (this.Actor.IsInWorld() && !this.Actor.Cell.IsRevealingOrRevealed)
            {
                if (Hatch(false, true))
                {
                    return Actor.NewTurnResult.Invalid;
                }
            }
        }

        return base.OnNewTurn(turnNumber);
    }

    private EffectId selectEffect()
    {
        EffectId effectId = EffectId.None;

        if (Effects.Count > 0)
        {
            // Only entries with a positive weight enter the picker. If none do, or Choose fails,
            // the result stays None, and doEffect then does nothing beyond the optional sound.
            Picker<Effect> picker = PickerManager.Instance.NewPicker<Effect>(Actor.Random, null, true);

            for (int idx = 0; idx < Effects.Count; ++idx)
            {
                Effect effect = Effects[idx];

                if (effect.Weight > 0)
                {
                    picker.Add(effect, effect.Weight);
                }
            }

            Effect chosenEffect;

            if (picker.Choose(out chosenEffect, false))
            {
                effectId = chosenEffect.EffectId;
            }

            picker.Free();
        }

        return effectId;
    }

    private void doEffect(bool doFeedback, EffectId effectId, Map map)
    {
        // The sound plays whenever feedback is requested, even for None.
        if (doFeedback && HatchSound != null)
        {
            HatchSound.Play(this.Actor.Coord, SoundContainer.Flag.None);
        }

        switch (effectId)
        {
        case EffectId.SummonEnemy:
            {
                // One enemy is drawn at random from the map's generator list and created at the
                // hatcher's coord, with Generation set to 1.
                List<Actor> generatorEnemyPrefabs = map.GeneratorPopulatedEnemyPrefabs;

                if (generatorEnemyPrefabs != null && generatorEnemyPrefabs.Count > 0)
                {
                    Actor prefab = generatorEnemyPrefabs.Random(this.Actor.Random);

                    if (prefab != null)
                    {
                        ActorSpec spec = new ActorSpec(prefab);
                        spec.Generation = 1;
                        Actor actor = map.CreateActorAtCoord(spec, this.Actor.Coord, MapBase.CreateActorFlags.None);

                        if (actor != null)
                        {
                            if (doFeedback)
                            {
                                actor.PlayAnimation(Anim.Id.Summoned_01, 0.0f, 1.0f);
                                EffectManager.Instance.CreateSmokePlume(this.Actor.Coord);
                            }

                            // If the hatcher occupies an inventory slot, it is moved out first so
                            // the spawned actor can take that same slot. A mismatch returned by
                            // Add is only logged.
                            InventoryLocation currentLocation = this.Actor.InventoryLocation;

                            if (currentLocation.IsValid())
                            {
                                this.Actor.ChangeInventoryLocation(InventoryLocation.Invalid);

                                if (currentLocation.Inventory.Add(actor, currentLocation.Slot, true) != actor)
                                {
                                    UnityEngine.Debug.LogErrorFormat("Error adding hatched {0} to invLoc {1}", actor, currentLocation);
                                }
                            }
                        }
                    }
                }
            }
            break;

        case EffectId.ElectricFields:
            {
                if (ElectricFieldPrefab != null)
                {
                    int fieldRange = (FieldCountMax - FieldCountMin);
                    // Next(range + 1) + min: with 3 and 4, this yields 3 or 4 fields.
                    int fieldCount = this.Actor.Random.Next(fieldRange + 1) + FieldCountMin;

                    if (fieldCount > 0)
                    {
                        Picker<Cell> picker = PickerManager.Instance.NewPicker<Cell>(Actor.Random, null, true);
                        MapCoord xyOne = new MapCoord(1,1);
                        // The candidates are the floor cells of the 3x3 block centred on the
                        // actor.
                        MapRect rect = new MapRect( (Actor.Coord - xyOne), (Actor.Coord + xyOne));
                        
                        foreach (Cell cell in map.EnumerateCells(rect, Map.CellEnumerator.Options.None))
                        {
                            if (cell.IsFloor)
                            {
                                // The actor's own cell gets weight 999999 against 1 for each
                                // neighbour, so it is almost always chosen first.
                                picker.Add(cell, (cell == Actor.Cell) ? 999999 : 1);
                            }
                        }

                        ActorSpec spec = new ActorSpec(ElectricFieldPrefab);
                        spec.ColorOverride = ElectricFieldColor;
                        spec.ColorOverrideSprites = true;
                        spec.ColorOverrideLights = true;

                        while (fieldCount-- > 0)
                        {
                            Cell cell;

                            // Placement stops early when the picker can supply no further cell.
                            if (!picker.Choose(out cell, true))
                            {
                                break;
                            }
                            
                            Actor actor = map.CreateActorAtCoord(spec, cell.Coord, MapBase.CreateActorFlags.None);

                            if (actor != null)
                            {
                                // Each field gets its own lifetime. Next's upper bound is
                                // exclusive, hence the +1, so 3 and 4 give 3 or 4 turns.
                                int lifetimeInTurns = this.Actor.Random.Next(FieldLifetimeInTurnsMin, FieldLifetimeInTurnsMax + 1);
        
                                actor.SetTurnLifetime(lifetimeInTurns);
                            }
                        }

                        picker.Free();
                    }
                }
            }
            break;
        }
    }

    public bool Hatch(bool doFeedback, bool killActor)
    {
        // With nothing scheduled, or after an earlier hatch has reset the turn to 0, there is no
        // hatch. Hatching is also refused when the actor is not in the world.
        if (m_hatchTurn <= 0)
        {
            return false;
        }

        if (!this.Actor.IsInWorld())
        {
            return false;
        }

        // Mark as not eligable to hatch in the future
        m_hatchTurn = 0;

        // Do whatever effect we're supposed to
        EffectId effectId = selectEffect();
        doEffect(doFeedback, effectId, this.Actor.Map);

        // The flag is set before the kill below, so OnDie, if it is reached through Kill, skips
        // the splat.
        m_hatched = true;

        // Prevent the thing this is attached to from getting saved.
        this.Actor.Saved = false;

        if (killActor)
        {
            this.Actor.Kill(null, Combat.ChangeHealthFlags.None);
        }

        return true;
    }
   
    public override void OnDie()
    {
        base.OnDie();

        // The splat is created only for deaths without a hatch, and only while the actor is still
        // in the world.
        if (!m_hatched && SplatEffectPrefab != null && this.Actor.IsInWorld())
        {
            this.Actor.Map.CreateActorAtCoord(new ActorSpec(SplatEffectPrefab), this.Actor.Coord, MapBase.CreateActorFlags.None);
        }
    }

}
