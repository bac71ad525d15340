/*
 * Gathers an actor's combat choices for one decision step. Collect clears all earlier results,
 * finds the actors within a square awareness area that can be targeted and sees each one, orders
 * them by tile distance and records the nearest hostile one. It then pairs every usable skill with
 * every target and sorts the resulting options into four sets: ranged or melee, each either in
 * range or too far. Priority skills outrank equipped skills, and once an option of higher priority
 * is added, all options below that priority are dropped. Callers then pick from one set by
 * distance with a weighted random choice, or by path length.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AssemblyCSharp
{
    public class SkillDecisions
    {
        /// <summary>
        /// The values below NumTypes are indices into m_optionSets. NumTypes gives the number of
        /// sets, and GetNumOptions also takes it to mean the total across all sets.
        /// </summary>
        public enum OptionType
        {
            Invalid = -1,
            Ranged = 0,
            Melee,
            RangedOutOfRange,
            MeleeOutOfRange,
            NumTypes
        }

        /// <summary>
        /// Every slot gets its own set here, so m_optionSets never holds a null entry after
        /// construction.
        /// </summary>
        public SkillDecisions()
        {
            for ( int i = 0; i < (int)OptionType.NumTypes; ++i )
            {
                m_optionSets[i] = new SkillOptionSet();
            }
        }

        /// <summary>
        /// Only Ranged and Melee count as in range; the two out-of-range types and Invalid return
        /// false.
        /// </summary>
        public static bool IsOptionTypeInRange( OptionType optionType )
        {
            switch( optionType )
            {
                case OptionType.Ranged:
                case OptionType.Melee:
                    return true;
            }
            return false;
        }

        public Actor ClosestPossibleHostileTarget
        {
            get { return m_closestPossibleHostileTarget; }
        }

        public List<Actor> TargetsWithinAwareness
        {
            get { return m_targetsWithinAwarenessSortedByDistance; }
        }

        /// <summary>
        /// Passing NumTypes adds up the option counts of all four sets; any other value reads one
        /// set directly.
        /// </summary>
        public int GetNumOptions( OptionType optionType )
        {
            if ( OptionType.NumTypes == optionType )
            {
                int numOptions = 0;
                for ( int i = 0; i < (int)OptionType.NumTypes; ++i )
                {
                    SkillOptionSet set = m_optionSets[i];
                    numOptions += set.Options.Count;
                }
                return numOptions;
            }

            SkillOptionSet optionSet = m_optionSets[(int)optionType];
            return optionSet.Options.Count;
        }

        /// <summary>
        /// Builds a skill action for the nearest option of the given type, choosing at random among
        /// ties. Options are appended in target-distance order, so the first option is the nearest
        /// and the loop can stop at the first farther one. For example, with option distances 2, 2
        /// and 4, only the first two go to the picker, weighted by each skill's
        /// WeightWithinStanceGroup. Returns null and logs an error when the set is empty or no
        /// entry is chosen.
        /// </summary>
        public TurnAction CreateActionForRandomClosestTarget( Actor owner, OptionType optionType )
        {
            // Grab the target which is nearest in tile distance
            if ( null == owner )
            {
                Debug.LogError( "No actor provided when chosing from skill decision for type " + optionType );
                return null;
            }

            int numOptions = GetNumOptions( optionType );
            if ( 0 != numOptions )
            {
                List<SkillOption> options = m_optionSets[(int)optionType].Options;
                // The first option's distance is the minimum, because the options follow the
                // distance-sorted target list.
                int minDistance = options[0].Target.TargetActor.TileDistanceTo( owner );
                var picker = PickerManager.Instance.NewPicker<int>( GameLogicManager.Random, -1, true );
                for ( int i = 0; i < options.Count; ++i )
                {
                    SkillOption option = options[i];
                    if ( i == 0 || option.Target.TargetActor.TileDistanceTo( owner ) == minDistance )
                    {
                        picker.Add( i, option.Skill.WeightWithinStanceGroup );
                    }
                    else
                    {
                        break;
                    }
                }

                int chosen;
                picker.Choose( out chosen, false );
                picker.Free();
                picker = null;

                // -1 is also the value given to NewPicker, and it is treated here as meaning that
                // nothing was chosen.
                if ( -1 != chosen )
                {
                    SkillOption chosenOption = options[chosen];
                    ActionSkill.InitFlag initFlags = ActionSkill.InitFlag.None;
                    // A high-priority option passes IsHighPriority on to the new skill action.
                    if ( chosenOption.OptionPriority == SkillOption.Priority.High )
                    {
                        initFlags |= ActionSkill.InitFlag.IsHighPriority;
                    }
                    return ActionManager.Instance.NewActionSkill( owner, chosenOption.Skill, chosenOption.Target, Interact.Method.Tap, initFlags );
                }
            }

            Debug.LogError( "Trying to choose option, but no options were found.  OPTION_TYPE=" + optionType );
            return null;
        }

        /// <summary>
        /// Among the options that tie for the smallest tile distance, returns the target with the
        /// shortest path from the owner's AI. The first target is the starting best, and later ties
        /// replace it only with a strictly shorter path, or with any path when the current best has
        /// none. Returns null when the set is empty.
        /// </summary>
        public Actor GetClosestTargetForOptionByPath( AI ownerAI, OptionType optionType )
        {
            int numOptions = GetNumOptions( optionType );
            if ( numOptions <= 0 )
            {
                Debug.LogError( "Trying to get closest target for a skill decision option, but there are no options for type " + optionType );
                return null;
            }

            Actor bestTarget = null;
            int bestTargetTileDist = -1;
            // LengthUninitialized marks that the best target's path has not yet been measured; it
            // is measured only when a second target at the same distance turns up, so a single
            // candidate costs no path query.
            int numPathTilesToBestTarget = NavPath.LengthUninitialized;
            for ( int i = 0; i < numOptions; ++i )
            {
                Actor target = m_optionSets[(int)optionType].Options[i].Target.TargetActor;
                int tileDist = target.TileDistanceTo( ownerAI.Actor );
                if ( null == bestTarget )
                {
                    bestTarget = target;
                    bestTargetTileDist = tileDist;
                    continue;
                }

                // Options are ordered by distance, so the first farther target ends the run of
                // nearest ones.
                if ( tileDist > bestTargetTileDist )
                {
                    //we've reached the end of targets that are in range.  we're done
                    break;
                }

                if ( NavPath.LengthUninitialized == numPathTilesToBestTarget ) //start off with using high value so we see if paths exist to both
                {
                    numPathTilesToBestTarget = ownerAI.PathLengthTo( bestTarget );
                }

                int numTilesToTarget = ownerAI.PathLengthTo( target );
                if ( NavPath.LengthNone != numTilesToTarget )
                {
                    // Example: the best target has no path (LengthNone) and this target has a path
                    // of 5 tiles, so this target becomes the best. A later tie with 5 tiles does
                    // not replace it, because the comparison is strictly less than.
                    if ( NavPath.LengthNone == numPathTilesToBestTarget || numTilesToTarget < numPathTilesToBestTarget )
                    {
                        //the target is closer than the best known target.  rembmer it as best
                        bestTarget = target;
                        bestTargetTileDist = tileDist;
                        numPathTilesToBestTarget = numTilesToTarget;
                    }
                }
            }

            return bestTarget;
        }

        /// <summary>
        /// Null owner, Combat or map leave the results empty: Reset runs before any check, so no
        /// stale options stay.
        /// </summary>
        public void Collect( Actor owner, int awarenessRadius, List<Skill> prioritySkills )
        {
            Reset();

            if ( null == owner || null == owner.Combat )
            {
                Debug.LogError( "Invalid owner for skill decisions " + owner );
                return;
            }

            Map ownerMap = owner.Map;
            if ( null == ownerMap )
            {
                return;
            }

            // Fills the awareness list, already sorted by tile distance, with every actor that
            // could be targeted, hostile or not.
            int numPosTargets = findTargetsWithinRadius( owner, ownerMap, awarenessRadius, m_targetsWithinAwarenessSortedByDistance );
            if ( 0 < numPosTargets )
            {
                //record the closest target so it can be easily determined later
                for ( int i = 0; i < m_targetsWithinAwarenessSortedByDistance.Count; i++ )
                {
                    // The list is sorted nearest first, so the first hostile actor found is the
                    // closest hostile one.
                    Actor actor = m_targetsWithinAwarenessSortedByDistance[i];
                    if ( owner.IsHostileTo( actor, true ) )
                    {
                        m_closestPossibleHostileTarget = actor;
                        break;
                    }
                }

                //create all of the potential targeting options for the owner at this point in time
                configureSkillOptions( owner.Combat, m_targetsWithinAwarenessSortedByDistance, prioritySkills );
            }
        }

        /// <summary>
        /// Clears targets, the closest hostile, all four option sets and the skill list. The option
        /// sets themselves are kept and reused.
        /// </summary>
        public void Reset()
        {
            m_targetsWithinAwarenessSortedByDistance.Clear();
            m_closestPossibleHostileTarget = null;
            for ( int i = 0; i < (int)OptionType.NumTypes; ++i )
            {
                m_optionSets[i].Clear();
            }
            m_availableSkills.Clear();
        }

        /// <summary>
        /// Holds the options of one type in the order they were added, which follows target
        /// distance because targets are processed nearest first.
        /// </summary>
        private class SkillOptionSet
        {
            public SkillOptionSet()
            {
                m_options = new List<SkillOption>( 8 );
            }

            public List<SkillOption> Options
            {
                get { return m_options; }
            }

            public void Clear()
            {
                m_options.Clear();
            }

            public void AddOption( SkillOption option )
            {
                m_options.Add( option );
            }

            public void RemoveOptionsBelowPriority( SkillOption.Priority priority )
            {
                // Walking backwards keeps the indices of the entries not yet visited valid while
                // entries are removed.
                for ( int i = m_options.Count - 1; i >= 0; i-- )
                {
                    if ( m_options[i].OptionPriority < priority )
                    {
                        m_options.RemoveAt( i );
                    }
                }
            }

            private List<SkillOption> m_options;
        };

        /// <summary>
        /// Pairs a usable skill with the priority it was added under: High for priority skills,
        /// Normal for equipped skills.
        /// </summary>
        private struct AvailableSkill
        {
            public Skill            Skill;
            public SkillOption.Priority  Priority;
        };

        void addSkills( List<Skill> skills, SkillOption.Priority priority )
        {
            if ( null != skills )
            {
                for ( int i = 0; i < skills.Count; ++i )
                {
                    Skill skill = skills[i];
                    // Null skills and skills that cannot be executed right now are skipped, so
                    // only skills that pass CanBeExecuted become options.
                    if ( null != skill && Skill.CanExecuteResultFlags.Success == skill.CanBeExecuted() )
                    {
                        AvailableSkill availableSkill = new AvailableSkill();
                        availableSkill.Skill = skill;
                        availableSkill.Priority = priority;
                        m_availableSkills.Add( availableSkill );
                    }
                }
            }
        }

        /// <summary>
        /// Tests each target, nearest first, against every available skill. A target that can be
        /// hit gives an in-range option, and one that fails only by distance gives an out-of-range
        /// option, sorted by whether the skill is ranged. currPriority only rises: adding a High
        /// option raises it to High, removes every Normal and Low option from all sets, and makes
        /// later Normal skills be skipped.
        /// </summary>
        private void configureSkillOptions( Combat sourceCombat, List<Actor> possibleTargets, List<Skill> prioritySkills )
        {
            // Process the given and equipped skills before doing targeting checks
            addSkills( prioritySkills, SkillOption.Priority.High );
            // Priority skills are added before equipped skills, so for each target the High skills
            // are tested before the Normal ones.
            addSkills( sourceCombat.EquippedSkills, SkillOption.Priority.Normal );

            if ( m_availableSkills.Count > 0 && null != possibleTargets && 0 != possibleTargets.Count )
            {
                Skill.CanTargetFlags targetFlags = Skill.CanTargetFlags.IgnoreDestructibles;
                // The starting value is Normal, so Low options are still added but never raise the
                // level; the check below lets them through because they come from downgrading
                // after this check.
                SkillOption.Priority currPriority = SkillOption.Priority.Normal;
                for ( int i = 0; i < possibleTargets.Count; ++i )
                {
                    Actor actor = possibleTargets[i];
                    for ( int j = 0; j < m_availableSkills.Count; ++j )
                    {
                        AvailableSkill availableSkill = m_availableSkills[j];
                        Skill skill = availableSkill.Skill;
                        SkillOption.Priority skillPriority = availableSkill.Priority;
                        if ( skillPriority < currPriority )
                        {
                            continue;
                        }

                        // The query ignores destructibles, and its context is a tap.
                        CombatTarget target = new CombatTarget( actor );
                        Skill.TargetQuery query = new Skill.TargetQuery( target );
                        query.Context = Interact.Method.Tap;
                        query.SetFlag( targetFlags, true ); //ignores destructibles
                        skill.CanTarget( ref query );

                        bool didAddOption = false;
                        if ( query.Result.IsSuccess() )
                        {
                            //downgrade self targeting skills if they can choose to target other things
                            if ( skillPriority == SkillOption.Priority.Normal && skill.Prototype.SelfTargetLowPriority && actor == skill.User )
                            {
                                // Example: a Normal heal whose prototype sets
                                // SelfTargetLowPriority and whose target is its own user becomes
                                // Low. In a set that already holds a Normal option, addSkillOption
                                // rejects it, because the Normal option compares as better.
                                skillPriority = SkillOption.Priority.Low;
                            }

                            //this skill can affect the target
                            SkillOption newOption = new SkillOption( query.Result.Skill, query.Result.Target, skillPriority );
                            if ( newOption.Skill.Prototype.IsRanged )
                            {
                                didAddOption = addSkillOption( m_optionSets[(int)OptionType.Ranged], newOption );
                            }
                            else
                            {
                                didAddOption = addSkillOption( m_optionSets[(int)OptionType.Melee], newOption );
                            }
                        }
                        else if ( query.Result.Flags == Skill.CanTargetResult.Flag.TargetTooFar )
                        {
                            // Add to out of range options
                            SkillOption newOption = new SkillOption( skill, target, skillPriority );
                            if ( newOption.Skill.Prototype.IsRanged )
                            {
                                didAddOption = addSkillOption( m_optionSets[(int)OptionType.RangedOutOfRange], newOption );
                            }
                            else if ( !DeviceSettings.Instance.DebugAINoMove ) // (don't add melee out of range if noMove)
                            {
                                // With the DebugAINoMove setting on, no melee out-of-range option
                                // is ever added.
                                didAddOption = addSkillOption( m_optionSets[(int)OptionType.MeleeOutOfRange], newOption );
                            }
                        }

                        // The level rises only when an option was actually added, so a High option
                        // that addSkillOption rejected does not remove the lower options.
                        if ( didAddOption && skillPriority > currPriority )
                        {
                            currPriority = skillPriority;
                            removeOptionsBelowPriority( currPriority );
                        }
                    }
                }
            }
        }

        private void removeOptionsBelowPriority( SkillOption.Priority priority )
        {
            for ( int i = 0; i < m_optionSets.Length; ++i )
            {
                SkillOptionSet optionSet = m_optionSets[i];
                optionSet.RemoveOptionsBelowPriority( priority );
            }
        }

        /// <summary>
        /// Adds newOption unless an existing option compares as better. Existing options that
        /// compare as worse are removed as the scan goes, and options that compare as the same stay
        /// next to the new one. The scan stops at the first better option, so any worse options
        /// removed before that point stay removed even though the new option is rejected. Returns
        /// whether the option was added.
        /// </summary>
        private bool addSkillOption( SkillOptionSet optionSet, SkillOption newOption )
        {
            if ( null == optionSet )
            {
                return false;
            }

            bool addNewOption = true;

            for ( int i = 0; i < optionSet.Options.Count; i++ )
            {
                SkillOption currentOption = optionSet.Options[i];
                SkillOption.Comparison comparison = currentOption.CompareAgainst( newOption );

                if ( SkillOption.Comparison.WorseThan == comparison )
                {
                    //the current option is worse than the new option.
                    //remove this  option
                    optionSet.Options.RemoveAt( i );
                    // Stepping back re-checks the entry that moved into this index after the
                    // removal.
                    i--;
                }
                else if ( SkillOption.Comparison.BetterThan == comparison )
                {
                    //the current option is better than the new option
                    //don't add the new option
                    addNewOption = false;
                    break;
                }
            }

            if ( addNewOption )
            {
                optionSet.AddOption( newOption );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears a non-empty result list, then scans the square of actors around the source and
        /// inserts each valid one in distance order. Example: radius 3 at coordinate (10,10) scans
        /// (7,7) to (13,13), a 7 by 7 area. Returns the number of actors found; on a null list or
        /// map it returns 0 and leaves the list as it is.
        /// </summary>
        private int findTargetsWithinRadius( Actor source, Map map, int radius, List<Actor> targets )
        {
            if ( null == targets )
            {
                Debug.LogError( "No awareness target result param for ai " + this );
                return 0;
            }

            if ( null == map )
            {
                Debug.LogError( "No map provided for awareness target query on ai " + this );
                return 0;
            }

            if ( 0 != targets.Count )
            {
                Debug.LogError( "Expected targets to be empty for skill decisions " + this );
                targets.Clear(); //at least we're cleared out and start off empty because this is now the result list
            }

            MapRect area = new MapRect( source.Coord - new MapCoord( radius, radius ), source.Coord + new MapCoord( radius, radius ) );
            var actorEnumerator = map.EnumerateActorsInRect( area, EnumDirection.Forward, null );
            foreach ( Actor actor in actorEnumerator )
            {
                fillActorListFromSource( actor, targets, source );
            }

            return targets.Count;
        }

        /// <summary>
        /// A target passes only if it is active, has Combat, can be targeted by skills, is in a
        /// revealed or revealing cell and is in clear line of sight. AI sources also reject the
        /// ignored actor class, and hallucinating sources accept only hallucinating targets.
        /// </summary>
        private bool isValidPossibleTarget( Actor target, Actor source )
        {
            if ( null == target || null == source )
            {
                return false;
            }

            if ( !target.gameObject.activeInHierarchy )
            {
                return false;
            }

            if ( null == target.Combat )
            {
                return false;
            }

            if ( !target.IsTargetableBySkills )
            {
                return false;
            }

            //actor must be seen to target it
            if ( !target.Cell.IsRevealingOrRevealed )
            {
                return false;
            }

            // Only player sources may target actors of the AI-ignored class.
            bool sourceIsPlayer = ( null != source as Player );
            if ( !sourceIsPlayer && target.IsA( ActorManager.Instance.AIIgnoresClassPrefab ) )
            { 
                return false;
            }

            //hallucinating actors just target actors that are hallucinating
            if ( source.IsHallucination() && !target.IsHallucinating() )
            {
                return false;
            }

            if ( !source.ClearLineOfSightTo( target.Coord ) )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// After isValidPossibleTarget has passed, this checks combat, targetability, reveal state,
        /// the ignored class and line of sight again, then inserts the actor into results sorted by
        /// ascending tile distance to the source.
        /// </summary>
        private void fillActorListFromSource( Actor actor, List<Actor> results, Actor source )
        {
            if ( isValidPossibleTarget( actor, source ) )
            {
                Combat actorCombat = actor.Combat;
                //combat components are required to be valid targets so you can't attack empty crevices
                if ( null != actorCombat && actor.IsTargetableBySkills && actor.gameObject.activeInHierarchy )
                {
                    bool isRevealed = actor.Cell.CurrentRevealState == Cell.RevealState.Revealed || actor.Cell.IsRevealing;
                    if ( isRevealed )
                    {
                        bool sourceIsPlayer = ( null != source as Player );
                        if ( sourceIsPlayer || !actor.ActorClassPrefab.IsA(ActorManager.Instance.AIIgnoresClassPrefab ) )
                        {
                            bool hasLOS = source.ClearLineOfSightTo( actor.Coord );
                            if ( hasLOS )
                            {
                                // The first actor is added directly, because there is no distance
                                // to compare against yet.
                                if ( 0 == results.Count )
                                {
                                    results.Add( actor );
                                }
                                else
                                {
                                    //the first option we have is the closest option.
                                    //insert this option closest to the source actor
                                    int actorDist = actor.TileDistanceTo( source );
                                    bool didInsert = false;
                                    for ( int i = 0; i < results.Count; ++i )
                                    {
                                        Actor result = results[i];
                                        int resultDist = result.TileDistanceTo( source );
                                        // Inserting before the first entry that is strictly
                                        // farther keeps actors at equal distance in scan order.
                                        // Example: distances [1,3,3] with a new actor at 2 give
                                        // [1,2,3,3], and a new one at 3 is appended.
                                        if ( actorDist < resultDist )
                                        {
                                            results.Insert( i, actor );
                                            didInsert = true;
                                            break;
                                        }
                                    }
                                    if ( !didInsert )
                                    {
                                        results.Add( actor );
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Indexed by (int)OptionType and filled in the constructor.
        /// </summary>
        private SkillOptionSet[] m_optionSets = new SkillOptionSet[(int)OptionType.NumTypes];
        /// <summary>
        /// Null until Collect finds a hostile actor among the targets.
        /// </summary>
        private Actor m_closestPossibleHostileTarget;
        private List<Actor> m_targetsWithinAwarenessSortedByDistance = new List<Actor>( 32 );
        /// <summary>
        /// Rebuilt on each Collect; priority skills come first, followed by equipped skills.
        /// </summary>
        private List<AvailableSkill> m_availableSkills = new List<AvailableSkill>( 16 );
    }
}
