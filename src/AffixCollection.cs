using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// The affixes of one owner, no more than its limit. An affix added is applied to the owner;
/// clearing takes them all off again.
/// </summary>
public class AffixCollection
{
    private IAffixOwner m_owner;
    private int m_limit;
    private List<Affix> m_affixes = new List<Affix>();

    public AffixCollection(IAffixOwner owner, int limit)
    {
        m_owner = owner;
        m_limit = limit;
    }

    /// <summary>
    /// Applies the affix, made for this collection's owner; false when the collection is full or
    /// a value can't be set.
    /// </summary>
    public bool Add(Affix affix)
    {
        if (m_affixes.Count >= m_limit)
        {
            Debug.LogErrorFormat("{0} already has {1} affixes, no room for {2}", m_owner, m_limit, affix.Prototype);
            return false;
        }
        m_affixes.Add(affix);
        bool applied = affix.Apply();
        m_owner.OnAffixAdded(affix);
        return applied;
    }

    public void Clear()
    {
        foreach (Affix affix in m_affixes)
        {
            affix.Remove();
            m_owner.OnAffixRemoved(affix);
        }
        m_affixes.Clear();
    }

    /// <summary>
    /// Layout: the number of affixes, then each affix's prototype and seed. Read affixes are added
    /// to the collection, so applied again with the same rolls.
    /// </summary>
    public bool Transfer(Archive archive)
    {
        int count = m_affixes.Count;
        archive.TransferInt(ref count);
        for (int i = 0; i < count; i++)
        {
            AffixPrototype prototype = archive.IsWrite() ? m_affixes[i].Prototype : null;
            int seed = archive.IsWrite() ? m_affixes[i].Seed : 0;
            if (!archive.TransferPrefabReference(ref prototype))
            {
                return false;
            }
            archive.TransferInt(ref seed);
            if (archive.IsRead() && !Add(new Affix(prototype, seed, m_owner)))
            {
                return false;
            }
        }
        return true;
    }
}
