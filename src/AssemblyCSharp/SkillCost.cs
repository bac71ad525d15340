/*
 * Describes what using a skill costs: a list of material prefabs with counts, plus an action point
 * cost. It checks or pays that cost against an actor's on-person inventory. HasRequirements only
 * reports shortfalls as flags and changes nothing. PayMaterialCost destroys the items, and
 * AvailableCount tells how many full uses the carried materials cover. Material entries with no
 * prefab or a count of zero or less are skipped by the check, the payment and the availability
 * count alike, and every inventory lookup uses the OnPerson filter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace AssemblyCSharp
{
    /// <summary>
    /// Skill resource costs -- Material and ActionPoints, ...
    /// </summary>
    [Serializable]
    public class SkillCost
    {
        /// <summary>
        /// One entry of the cost: Count items matching MaterialPrefab are needed for each use.
        /// </summary>
        [Serializable]
        public class MaterialCost
        {
            public Actor    MaterialPrefab;
            public int      Count;

            // Return a string representation of this material cost.
            public override String ToString()
            {
                return String.Format("Material={0}, Count={1}", MaterialPrefab, Count);
            }
        }
        public List<MaterialCost>   Materials;
        /// <summary>
        /// Defaults to one point; setting it to None skips the action point test in
        /// HasRequirements.
        /// </summary>
        public TurnAction.ActionPointCost ActionPoints = TurnAction.ActionPointCost.One;

        #region Requirements

        /// <summary>
        /// Options combine bitwise, so passing both flags skips every check and yields Ok.
        /// </summary>
        [Flags]
        public enum RequirementOption
        {
            None                    = 0,

            IgnoreActionPoints      = 1 << 0,   //!< Ignore action points
            IgnoreMaterials         = 1 << 1,   //!< Ignore the required materials
        }
        /// <summary>
        /// Results are bit flags, so one call can report missing action points and missing
        /// materials together; Ok is the absence of any bit.
        /// </summary>
        [Flags]
        public enum RequirementResult
        {
            Ok                  = 0,

            NoActionPoints      = 1 << 0,   //!< Out of action points
            NoMaterials         = 1 << 1,   //!< Out of materials
            NoCharges           = 1 << 2,   //!< Wand/Staff with out charges, ...
        }

        /// <summary>
        /// Does the actor meet the skill requirements?
        /// </summary>
        public RequirementResult HasRequirements(Actor actor, RequirementOption options)
        {
            RequirementResult r = RequirementResult.Ok;

            // Only a remaining count of exactly zero fails this test.
            if (ActionPoints != TurnAction.ActionPointCost.None &&
                (options & RequirementOption.IgnoreActionPoints) == 0 && 
                actor.ActionPointsRemaining == 0)
            {
                r |= RequirementResult.NoActionPoints;
            }

            if (Materials != null && (options & RequirementOption.IgnoreMaterials) == 0)
            {
                Inventory.Filter filter = Inventory.Filter.OnPerson;

                // Iterate through each material. If any are missing, then we don't have
                // the requirements.
                for (Int32 i = 0; i < Materials.Count; ++i)
                {
                    MaterialCost material = Materials[i];

                    // Do we meet this material requirement?
                    if (material.MaterialPrefab != null && 
                        material.Count > 0 && 
                        actor.Inventories.GetCountOfType(material.MaterialPrefab, filter) < material.Count)
                    {
                        // Nope.
                        r |= RequirementResult.NoMaterials;
                        // One shortfall is enough to set the flag, so the rest of the list is not
                        // checked.
                        break;
                    }
                }
            }

            if (r != RequirementResult.Ok)
                r &= (RequirementResult)~0;

            return r;
        }

        /// <summary>
        /// Actually pay the material cost for this specific skill.
        /// </summary>
        public Boolean PayMaterialCost(Actor actor)
        {
            if (Materials != null)
            {
                Inventory.Filter filter = Inventory.Filter.OnPerson;

                for (Int32 i = 0; i < Materials.Count; ++i)
                {
                    MaterialCost material = Materials[i];
                    if (material.MaterialPrefab != null && material.Count > 0)
                    {
                        // Asks for exactly Count items; a smaller destroyed count means the actor
                        // lacked enough, and the method stops with false while items destroyed for
                        // earlier entries stay consumed.
                        Int32 destroyed = actor.Inventories.DestroyCountOfType(material.MaterialPrefab, material.Count, filter);
                        if (destroyed != material.Count)
                        {
                            Debug.LogError(String.Format(
                                "Error paying material cost {0} for actor {1}", material, actor));
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public int AvailableCount(Actor actor)
        {
            // -1 marks that no countable material has been seen yet, so the first entry sets the
            // starting minimum.
            int count = -1;

            if (Materials != null && actor != null && actor.Inventories != null)
            {
                Inventory.Filter filter = Inventory.Filter.OnPerson;

                for (Int32 i = 0; i < Materials.Count; ++i)
                {
                    MaterialCost material = Materials[i];
                    if (material != null && material.MaterialPrefab != null && material.Count > 0)
                    {
                        int valueInInv = actor.Inventories.GetCountOfType(material.MaterialPrefab, filter);
                        // Integer division gives whole uses: 7 carried at 2 per use gives 3. The
                        // lowest ratio across materials wins, so adding a material needing 1 with
                        // 2 carried drops the result to 2.
                        int countAvailable = valueInInv / material.Count;
                        if (count == -1 || countAvailable < count)
                        {
                            count = countAvailable;
                        }
                    }
                }
            }

            // A cost with no countable materials, or a null actor or inventory, reports 0 uses
            // rather than an unlimited number.
            if (count == -1)
            {
                count = 0;
            }

            return count;
        }

        /// <summary>
        /// Returns the Count of the first entry whose prefab matches, or 0 when none does or the
        /// list is null; unlike the other methods, entries with non-positive counts are returned as
        /// stored.
        /// </summary>
        public int GetRequiredMaterialCount(Actor materialPrefab)
        {
            if (Materials != null)
            {
                for (Int32 i = 0; i < Materials.Count; ++i)
                {
                    MaterialCost material = Materials[i];
                    if (material.MaterialPrefab == materialPrefab)
                    {
                        return material.Count;
                    }
                }
            }

            return 0;
        }


        #endregion
    }
}
