using UnityEngine;

/// <summary>
/// Frees memory the game no longer uses.
/// </summary>
public class MemoryManager : MonoBehaviour
{
    public static MemoryManager Instance
    {
        get { return Director.Instance.MemoryManager; }
    }

    public void Clean()
    {
        System.GC.Collect();
    }
}
