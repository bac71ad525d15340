using UnityEngine;

/// <summary>
/// Makes an item something to drink or eat.
/// </summary>
public class Consumable : MonoBehaviour
{
    /// <summary>
    /// Using it brings health back to full.
    /// </summary>
    public bool HealFully;
}
