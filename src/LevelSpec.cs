using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One place in a level chain: the level prototype used there and its options. The chain prefab
/// holds one per depth; an instanced chain's copy is bound to the level made from it.
/// </summary>
public class LevelSpec : MonoBehaviour
{
    public LevelPrototype LevelPrototype;
    public List<AudioClip> MusicBackground = new List<AudioClip>();
    public bool SameEnemiesAsPrevLevel;

    /// <summary>
    /// The level made from this spec, once its chain has instanced it.
    /// </summary>
    public Level Level { get; internal set; }
}
