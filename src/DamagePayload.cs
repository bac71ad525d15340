using System.Collections.Generic;
using AssemblyCSharp;

/// <summary>
/// The damage one hit carries, by damage type, and the team and actor it comes from. Payloads are
/// pooled: CombatManager.NewPayload hands one out and Free gives it back.
/// </summary>
public class DamagePayload
{
    private struct Damage
    {
        public DamageType Type;
        public float Amount;
        public bool IsEnhanced;
    }

    /// <summary>
    /// Damages from the most to the least.
    /// </summary>
    private class HighToLowSorter : IComparer<Damage>
    {
        public static readonly HighToLowSorter Instance = new HighToLowSorter();

        public int Compare(Damage a, Damage b)
        {
            return b.Amount.CompareTo(a.Amount);
        }
    }

    /// <summary>
    /// Indexes of the damages, from the least damage to the most.
    /// </summary>
    private class AmountOrder : IComparer<int>
    {
        private List<Damage> m_damages;

        public AmountOrder(List<Damage> damages)
        {
            m_damages = damages;
        }

        public int Compare(int x, int y)
        {
            return m_damages[x].Amount.CompareTo(m_damages[y].Amount);
        }
    }

    private List<Damage> m_damages = new List<Damage>();

    public Actor Source { get; private set; }
    public Team Team { get; private set; }

    /// <summary>
    /// The hit applies no on-hit modifiers or effects (damage over time, for example).
    /// </summary>
    public bool DisableOnHits;

    public int NumDamageTypes { get { return m_damages.Count; } }

    /// <summary>
    /// Some of the damage comes from an enhancement.
    /// </summary>
    public bool IsEnhanced
    {
        get
        {
            foreach (Damage damage in m_damages)
            {
                if (damage.IsEnhanced)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Orders the damage types from the most damage to the least.
    /// </summary>
    public void SortHighToLow()
    {
        m_damages.Sort(HighToLowSorter.Instance);
    }

    internal void Initialize(Actor source, Team team)
    {
        Source = source;
        Team = team;
        DisableOnHits = false;
        m_damages.Clear();
    }

    /// <summary>
    /// Adds the amount to the type's damage, scaled by the team's multiplier.
    /// </summary>
    public void AddDamage(DamageType damageType, float amount, bool isEnhanced = false)
    {
        if (Team != null)
        {
            amount *= Team.DamageMultiplier;
        }
        for (int i = 0; i < m_damages.Count; ++i)
        {
            if (m_damages[i].Type == damageType)
            {
                Damage damage = m_damages[i];
                damage.Amount += amount;
                damage.IsEnhanced |= isEnhanced;
                m_damages[i] = damage;
                return;
            }
        }
        m_damages.Add(new Damage { Type = damageType, Amount = amount, IsEnhanced = isEnhanced });
    }

    public float GetDamage(int index, out DamageType damageType, out bool isEnhanced)
    {
        Damage damage = m_damages[index];
        damageType = damage.Type;
        isEnhanced = damage.IsEnhanced;
        return damage.Amount;
    }

    public float GetDamageTotal()
    {
        float total = 0f;
        foreach (Damage damage in m_damages)
        {
            total += damage.Amount;
        }
        return total;
    }

    /// <summary>
    /// Takes up to max damage off the payload, the same amount off each type; a type with less
    /// than its share loses all it has and the others make up the rest. Returns what was taken.
    /// </summary>
    public float RemoveDamageEqually(float max)
    {
        // Smallest first, so what a small type lacks of its share goes to the larger ones.
        List<int> order = new List<int>();
        for (int i = 0; i < m_damages.Count; ++i)
        {
            order.Add(i);
        }
        order.Sort(new AmountOrder(m_damages));
        float left = max;
        for (int n = 0; n < order.Count; ++n)
        {
            Damage damage = m_damages[order[n]];
            float taken = System.Math.Max(System.Math.Min(damage.Amount, left / (order.Count - n)), 0f);
            damage.Amount -= taken;
            left -= taken;
            m_damages[order[n]] = damage;
        }
        return max - left;
    }

    public void Free()
    {
        Source = null;
        Team = null;
        m_damages.Clear();
        CombatManager.Instance.FreePayload(this);
    }
}
