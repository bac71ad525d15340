using UnityEngine;

/// <summary>
/// On an item: while the player holds it, the town's area of AreaId can be unlocked; with
/// UnlockWhenEnteringTown it is, each time play begins in town.
/// </summary>
public class AreaKey : MonoBehaviour
{
    public int AreaId;
    public bool UnlockWhenEnteringTown;
}
