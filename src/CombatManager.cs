using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Combat data shared by the whole game: the damage types, the block chance curve and the pool of
/// damage payloads.
/// </summary>
public class CombatManager : MonoBehaviour
{
    public List<DamageType> AllDamageTypePrefabs = new List<DamageType>();
    /// <summary>
    /// A shield's block chance at rank 1, its rise per rank and its cap, in percent.
    /// </summary>
    public float BlockChanceAtRank1 = 10f;
    public float BlockChancePerRank = 0.5f;
    public float BlockChanceMax = 50f;

    /// <summary>
    /// The type of the damage an actor hits back with when it is hit.
    /// </summary>
    public DamageType CounterDamageTypePrefab;

    /// <summary>
    /// The affix groups that agents of a quality with affixes get theirs from.
    /// </summary>
    public AutoAffixGroupSet AllCombatAffixGroups;

    /// <summary>
    /// The qualities a monster peopling a new map is given one of.
    /// </summary>
    public AutoQualitySet AllCombatQualities;

    /// <summary>
    /// The modifier a follower that can't die stays about under, as a ghost, after falling.
    /// </summary>
    public ModifierPrototype GhostFormModPrototype;

    /// <summary>
    /// The greedling, whose kills the achievements count.
    /// </summary>
    public Actor GreedlingPrefab;

    /// <summary>
    /// How long ghost form lasts on levels that shorten it.
    /// </summary>
    public int GhostFormShortDurationInTurns;

    /// <summary>
    /// The skill a follower left far behind its owner comes back with.
    /// </summary>
    public TeleportToOwnerSkillPrototype TeleportToOwnerSkillPrototype;

    /// <summary>
    /// The inventory an actor keeps the missiles it has landed on cells in, to count them.
    /// </summary>
    public InventoryPrototype SummonInventoryPrototype;

    /// <summary>
    /// The magic families, each with its bookmark in the spellbook.
    /// </summary>
    public SpellFamily FireMagicFamilyPrefab;
    public SpellFamily WaterMagicFamilyPrefab;
    public SpellFamily ElectricMagicFamilyPrefab;
    public SpellFamily EarthMagicFamilyPrefab;
    public SpellFamily NatureMagicFamilyPrefab;
    public SpellFamily CosmicMagicFamilyPrefab;

    private ListPool m_listPool = new ListPool();
    private HeapObjectPool<DamagePayload> m_payloadPool = new HeapObjectPool<DamagePayload>(8);

    public static CombatManager Instance
    {
        get { return Game.Instance.CombatManager; }
    }

    public ListPool ListPool { get { return m_listPool; } }

    /// <summary>
    /// An empty payload from the pool, from the source and its team; Free gives it back.
    /// </summary>
    public DamagePayload NewPayload(Actor source, Team team)
    {
        DamagePayload payload = m_payloadPool.New();
        payload.Initialize(source, team);
        return payload;
    }

    internal void FreePayload(DamagePayload payload)
    {
        m_payloadPool.Free(payload);
    }

    /// <summary>
    /// The curve's value at rank, scaled by variance and capped.
    /// </summary>
    public float GetBlockChanceByRank(int rank, float variance)
    {
        return Mathf.Min((BlockChanceAtRank1 + BlockChancePerRank * (rank - 1)) * variance, BlockChanceMax);
    }
}
