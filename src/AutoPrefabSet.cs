/*
 * Holds a list of components of one type behind accessors that avoid throwing. Count and IsEmpty
 * treat a null Set as empty. The indexer logs an error and returns null when the index is out of
 * range. Random forwards to the list extension, so a null or empty Set yields null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AssemblyCSharp;

[RequireComponent(typeof(AutoPrefabSetParameters))]
public class AutoPrefabSet<T> : MonoBehaviour where T : MonoBehaviour
{
    public List<T> Set;
    public PrefabSet.SortMethod SortMethod = PrefabSet.SortMethod.PrefabName;

    /// <summary>
    /// Orders entries by the name of each component's game object.
    /// </summary>
    public class Sorter : IComparer<T>
    {
        public static Sorter Instance = new Sorter();

        public int Compare(T a, T b)
        {
            return a.gameObject.name.CompareTo(b.gameObject.name);
        }
    }

    public int Count { get { return (Set != null) ? Set.Count : 0; } }
    public bool IsEmpty { get { return (Set == null) || (Set.Count == 0); } }
    public T this[int index] { get { if ((index >= 0) && (Set != null) && (index < Set.Count)) return Set[index]; Debug.LogError("Index " + index + " out of range for auto prefab set " + this); return null; } }

    public T Random(System.Random rand, T tryAvoid = null)
    {
        return Set.Random<T>(rand, tryAvoid);
    }
}

public class AutoPrefabSetParameters : MonoBehaviour
{
    public MonoBehaviour TypeToCollect;
    public List<MonoBehaviour> IgnoreList;
    public bool IgnoreDeprecated;
    public List<string> SearchPaths;
    public bool UseLocalFolderAsSearchPath;
}
