using UnityEngine;

/// <summary>
/// A layout plan a level can be built from; a chain remembers which it has used.
/// </summary>
public class ArchitectPlan : MonoBehaviour
{
    public enum Id
    {
        Invalid = 0,
    }

    public Id PlanId;
}
