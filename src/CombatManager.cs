using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Combat data shared by the whole game: the damage types and the block chance curve.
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

    private ListPool m_listPool = new ListPool();

    public static CombatManager Instance
    {
        get { return Game.Instance.CombatManager; }
    }

    public ListPool ListPool { get { return m_listPool; } }

    /// <summary>
    /// The curve's value at rank, scaled by variance and capped.
    /// </summary>
    public float GetBlockChanceByRank(int rank, float variance)
    {
        return Mathf.Min((BlockChanceAtRank1 + BlockChancePerRank * (rank - 1)) * variance, BlockChanceMax);
    }
}
