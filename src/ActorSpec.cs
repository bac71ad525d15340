using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What to create an actor from: the prefab and the options it is made with.
/// </summary>
public class ActorSpec
{
    /// <summary>
    /// The affixes picked for an actor, in the order picked. A new set is empty.
    /// </summary>
    public struct AffixSet
    {
        private List<AffixPrototype> m_affixes;

        public int NumAffixes { get { return (m_affixes != null) ? m_affixes.Count : 0; } }

        public AffixPrototype this[int index] { get { return m_affixes[index]; } }

        public void Add(AffixPrototype affix)
        {
            if (m_affixes == null)
            {
                m_affixes = new List<AffixPrototype>();
            }
            m_affixes.Add(affix);
        }
    }

    public ActorSpec(Actor prefab)
    {
        Prefab = prefab;
    }

    public Actor Prefab { get; private set; }

    /// <summary>
    /// The random the new actor draws from; null for the map's own.
    /// </summary>
    public System.Random Rand { get; set; }

    /// <summary>
    /// The new actor's base rank; 0 or less keeps the prefab's.
    /// </summary>
    public int Rank { get; set; }

    /// <summary>
    /// How many times over the new actor was spawned from another; 0 for an original.
    /// </summary>
    public int Generation { get; set; }

    /// <summary>
    /// The quality the new actor is made with, its affixes picked with it; null for none.
    /// </summary>
    public Quality QualityPrefab { get; set; }

    /// <summary>
    /// The colour the new actor's sprites and lights are tinted with, where the two flags below
    /// ask for it; default(Color) means no override.
    /// </summary>
    public Color ColorOverride { get; set; }
    public bool ColorOverrideSprites { get; set; }
    public bool ColorOverrideLights { get; set; }

    /// <summary>
    /// The new actor's reveal radius in tiles in place of its prefab's; 0 or less keeps the
    /// prefab's.
    /// </summary>
    public int RevealRadiusInTilesOverride { get; set; }
}
