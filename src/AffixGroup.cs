using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Affixes of one kind; an agent gets at most one affix of a group.
/// </summary>
public class AffixGroup : MonoBehaviour
{
    public List<AffixPrototype> Affixes = new List<AffixPrototype>();
}
