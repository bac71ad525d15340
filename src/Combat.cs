using UnityEngine;

/// <summary>
/// An actor's part in fights, on the actor's GameObject: here, how its maximum health is scaled.
/// </summary>
public class Combat : MonoBehaviour
{
    /// <summary>
    /// Pins the rank part of maximum health to 1, with no quality or combat multiplier.
    /// </summary>
    public bool OneHealth;

    public float HealthMaxMultiplier = 1f;
}
